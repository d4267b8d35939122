/*
 * Holds the constants shared across the PPS namespace. These are integer and string constants, the
 * table and column names for the technologie table, and user-facing labels and messages. Each
 * label is made by passing German source text through Sprachtools.Translate when its class is
 * first initialized. Konstanten holds the labels that several classes reuse; each per-entity class
 * adds its own labels, and most of them also build a konstArray that lists shared and local labels
 * in a fixed order. Because those arrays read fields of Konstanten and of their own class, they
 * rely on C# setting static fields in textual order within a class and on Konstanten being
 * initialized before any of its fields is read.
 */
using System;
using WindowsControlLibrary.Globalization;

namespace PPS.Konstanten
{
    /// <summary>
    /// Diese Klasse enthält die Konstanten für alle Bezeichnungen die in mehr 
    /// als einer Klasse verwendet werden, da sie die gleichen Werte haben sollen.
    /// </summary>
    public static class Konstanten
    {
        //Zählabstand für die Batch-Einplanungs Auftragsnummern
        public const int Zählabstand = 10;

        //Zur Kennzeichnung einer Auftragsposition
        public const string PositionSeparator = "-";

        //Zur Kennzeichnung der Zulieferung einer Position
        public const string AKKennzeichenEXT = "E";

        /// <summary>
        /// Each label is translated once, when Konstanten is first initialized, and the readonly
        /// field keeps that text for the rest of the process. Whatever Translate would return at a
        /// later time is not picked up by these fields.
        /// </summary>
        public static readonly string NUMMER_PROPNAME = Sprachtools.Translate("Nummer");
        public static readonly string NEU_PROPNAME = Sprachtools.Translate("Neu angelegt.");
        public static readonly string BEZ_PROPNAME = Sprachtools.Translate("Bezeichnung");
        public static readonly string MATCHCODE_PROPNAME = Sprachtools.Translate("Matchcode");
        public static readonly string STATUS_PROPNAME = Sprachtools.Translate("Status");
        public static readonly string BEMERK_PROPNAME = Sprachtools.Translate("Bemerkungen");
        public static readonly string BEMERKHIST_PROPNAME = Sprachtools.Translate("Historie-Bemerkungen");
        public static readonly string TYP_PROPNAME = Sprachtools.Translate("Typ");
        public static readonly string UTYP_PROPNAME = Sprachtools.Translate("Untertyp");
        public static readonly string SERIENNUMMER_PROPNAME = Sprachtools.Translate("Seriennummer");
        public static readonly string WERKBEREICH_PROPNAME = Sprachtools.Translate("Werkbereich");
        public static readonly string ALLEFELDER = Sprachtools.Translate("Alle Felder");
        public static readonly string KÜRZEL = Sprachtools.Translate("Kürzel");
        /// <summary>
        /// WERCKBEREICH passes the same source text to Translate as WERKBEREICH_PROPNAME but is a
        /// separate field. The arrays in MaschinenKonstanten, WerkzeugKonstanten and
        /// ArbeitskraftKonstanten reference WERKBEREICH_PROPNAME, not this one.
        /// </summary>
        public static readonly string WERCKBEREICH = Sprachtools.Translate("Werkbereich");
        /// <summary>
        /// GELOESCHT and NEU_PROPNAME appear in every konstArray except InformationKonstanten's,
        /// but at positions that vary by class.
        /// </summary>
        public static readonly string GELOESCHT = Sprachtools.Translate("Gelöscht");


    }
    
    
    /// <summary>
    /// Pairs the technologie table and column names, which are const and so compiled into each use
    /// site as literal text, with translated messages, status texts and property labels. The
    /// translated texts are set when the class is first initialized.
    /// </summary>
    internal sealed class TechnologieKonstanten
    {
        // Tabellname 
        public const string TABLENAME = "technologie";

        // Spalten
        public const string TECHNOLOGIEID		= "TECHNOLOGIEID"; 
        /// <summary>
        /// Only the string values reach the database, and they are spelled differently from the
        /// field names. For example, the field TECHNOLOGIENUMMER holds ATECHNOLOGIENUMMER and
        /// LOSGRÖßE holds FPLOSGROESSE, so trace a column by its value, not by its field name.
        /// </summary>
        public const string TECHNOLOGIENUMMER	= "ATECHNOLOGIENUMMER"; 
        public const string BEZEICHNUNG			= "ABEZEICHNUNG"; 
        public const string GEÄNDERTAM			= "DATEVERAENDERTAM"; 
        public const string ANGELEGTAM			= "DATEANGELEGTAM"; 
        public const string SUCHBEGRIFF			= "ASUCHBEGRIFF"; 
        public const string LOSGRÖßE			= "FPLOSGROESSE"; 
        
        public const string LOSGRÖßEEINHEIT		= "FPLOSGROESSEWE"; 
        public const string ISOID				= "ISOID"; 
        public const string STATUS				= "eSTATUS"; 
        public const string BESCHREIBUNG		= "ABESCHREIBUNG"; 

        // Spalten Externe Tabelle 'TechnologieHistory'
        public const string EXT_HISTORY_TABLENAME		= "TechnologieHistory";
        /// <summary>
        /// Holds the same text as TECHNOLOGIEID, so the history table and the main table use one
        /// column name for the technology ID.
        /// </summary>
        public const string EXT_HISTORY_TECHNOLOGIEID	= "TECHNOLOGIEID";

        public const string LANGTEXTID = "LangtextID";

        #region Meldungstexte

        /// <summary>
        /// Unlike the readonly labels in Konstanten, the static strings in this class are not
        /// readonly. Any code in the assembly can assign them a new value after initialization.
        /// </summary>
        public static string ANGELEGT_MESSAGE				= Sprachtools.Translate("Technologie angelegt");
        public static string GEÄNDERT_MESSAGE				= Sprachtools.Translate("Technologie geändert");

        #endregion

        #region Statustexte

        /// <summary>
        /// One display text for each status case named by the suffix.
        /// </summary>
        public static string STATUS_TRUE					= Sprachtools.Translate("freigeschaltet");
        public static string STATUS_FALSE					= Sprachtools.Translate("gesperrt");

        #endregion

        #region Eigenschaftsnamen

        /// <summary>
        /// PROPERTYNAME_BEZEICHNUNG translates the same source text as Konstanten.BEZ_PROPNAME, but
        /// it is its own field, so assigning to one leaves the other unchanged.
        /// </summary>
        public static string PROPERTYNAME_NUMMER			= Sprachtools.Translate("Technologienummer");
        public static string PROPERTYNAME_BEZEICHNUNG		= Sprachtools.Translate("Bezeichnung");
        public static string PROPERTYNAME_SUCHBEGRIFF		= Sprachtools.Translate("Suchbegriff");
        public static string PROPERTYNAME_BESCHREIBUNG		= Sprachtools.Translate("Beschreibung");
        public static string PROPERTYNAME_ENDPRODUKT		= Sprachtools.Translate("Baugruppennummer");

        public static string PROPERTYNAME_ISO				= Sprachtools.Translate("ISO-Nummer");
        public static string PROPERTYNAME_STATUS			= Sprachtools.Translate("Technologiestatus");
        public static string PROPERTYNAME_LOSGRÖßE			= Sprachtools.Translate("Losgröße");

        #endregion
    }

    /// <summary>
    /// Holds messages and property labels for production orders. Like TechnologieKonstanten, it
    /// defines no konstArray.
    /// </summary>
    internal sealed class FertigungsauftragKonstanten
    {

        #region Meldungstexte
        /// <summary>
        /// Translates the same source text as Konstanten.STATUS_PROPNAME, but as a separate,
        /// assignable field of this class.
        /// </summary>
        public static string STATUS = Sprachtools.Translate("Status");
        public static string ANGELEGT_MESSAGE = Sprachtools.Translate("Fertigungsauftrag angelegt");
        public static string GEÄNDERT_MESSAGE = Sprachtools.Translate("Fertigungsauftrag geändert");

        #endregion


        #region Eigenschaftsnamen

        public static string PROPERTYNAME_SOLLMENGE = Sprachtools.Translate("Sollmenge");
        public static string PROPERTYNAME_ZUSATZMENGE = Sprachtools.Translate("Zusatzmenge");
        public static string PROPERTYNAME_ARBEITSGANGGEÄNDERT = Sprachtools.Translate("Arbeitsgang");
      
        //Rüsten
        public static string PROPERTYNAME_RESSOURCE = Sprachtools.Translate("Ressource");
        public static string PROPERTYNAME_MATERIAL = Sprachtools.Translate("Material");
        public static string PROPERTYNAME_BAUGRUPPE = Sprachtools.Translate("Baugruppe");
        public static string PROPERTYNAME_EIGENLEISTUNG = Sprachtools.Translate("Eigenleistung");
        public static string PROPERTYNAME_FERTIGUNGELÖSCHT = Sprachtools.Translate("Fertigungsauftrag gelöscht");
        public static string PROPERTYNAME_FERTIGUNGERSTELLT = Sprachtools.Translate("Fertigungsauftrag erstellt");
        /// <summary>
        /// Start, end and "Einsteuern Bis" are three separate labels, so each of these properties
        /// is named on its own.
        /// </summary>
        public static string PROPERTYNAME_FASTART = Sprachtools.Translate("Fertigungsauftrag-Start");
        public static string PROPERTYNAME_FAENDE = Sprachtools.Translate("Fertigungsauftrag-Ende");
        public static string PROPERTYNAME_EINSTEUERNBIS= Sprachtools.Translate("Fertigungsauftrag Einsteuern Bis");
     
        public static string PROPERTYNAME_MENGEBZLAUSSCHUSS = Sprachtools.Translate("Ausschuss");
        public static string PROPERTYNAME_EINGELAGERT = Sprachtools.Translate("Eingelagerte Menge");
        public static string PROPERTYNAME_AUSGELAGERT = Sprachtools.Translate("Ausgelagerte Menge");
        #endregion

    }



    /// <summary>
    /// Holds the machine labels. The shared labels stay in Konstanten, and konstArray below mixes
    /// them with the local ones.
    /// </summary>
    internal sealed class MaschinenKonstanten
    {
        #region Eigenschaftsnamen
        /// <summary>
        /// These fields must stay declared above konstArray. Static initializers run in textual
        /// order, so a field moved below the array would still be null when the array is built, and
        /// the array would hold null at that position.
        /// </summary>
        public static readonly string PROPERTYNAME_KURZTEXT = Sprachtools.Translate("Kurztext");
        public static readonly string KOSTEN_FIX_PROPNAME = Sprachtools.Translate("Fixe Kosten");
        public static readonly string KOSTEN_TS_PROPNAME = Sprachtools.Translate("Kosten TP");
        public static readonly string KOSTEN_TA_PROPNAME = Sprachtools.Translate("Kosten TS");
        public static readonly string FBEDARF_PROPNAME = Sprachtools.Translate("Flächenbedarf");
        public static readonly string LAUFZEIT_PROPNAME = Sprachtools.Translate("Laufzeit");
        public static readonly string RUESTZEIT_PROPNAME = Sprachtools.Translate("Rüstzeit");
        public static readonly string BEARBZEIT_PROPNAME = Sprachtools.Translate("Bearbeitungszeit");
        public static readonly string STROMRUESTEN_PROPNAME = Sprachtools.Translate("Stromverbrauch Rüsten");
        public static readonly string STROMBEARB_PROPNAME = Sprachtools.Translate("Stromverbrauch Bearbeiten");
        public static readonly string SONSTKOSTEN_RUESTEN_PROPNAME = Sprachtools.Translate("Sonstige Kosten Rüsten");
        public static readonly string SONSTKOSTEN_BEARB_PROPNAME = Sprachtools.Translate("Sonstige Kosten Bearbeiten");
        public static readonly string SONSTKOSTEN_FIX_PROPNAME = Sprachtools.Translate("Sonstige Kosten Fix");
        public static readonly string INSTANDKOSTEN_PROPNAME = Sprachtools.Translate("Instandhaltungskosten");
        public static readonly string KOSTEN_BEARB_PROPNAME = Sprachtools.Translate("Kosten beim Bearbeiten");
        public static readonly string KOSTEN_RUEST_PROPNAME = Sprachtools.Translate("Kosten beim Rüsten");
        public static readonly string ANLAGENGUT_PROPNAME = Sprachtools.Translate("Zugew. Anlagengut");
        public static readonly string KST_PROPNAME = Sprachtools.Translate("Kostenstelle");

        #endregion

        /// <summary>
        /// Holds 28 labels, and the trailing comments give each entry's index, from 0 for
        /// NEU_PROPNAME to 27 for KST_PROPNAME. Inserting an entry at index 5 would move
        /// WERKBEREICH_PROPNAME to 6, PROPERTYNAME_KURZTEXT to 7 and KST_PROPNAME to 28. Appending
        /// at the end keeps every existing index.
        /// </summary>
        public static string[] konstArray = new string[]{
                                                            Konstanten.NEU_PROPNAME, // 0
															Konstanten.GELOESCHT, // 1 
															Konstanten.NUMMER_PROPNAME,// 2
                                                            Konstanten.SERIENNUMMER_PROPNAME, // 3
															Konstanten.BEZ_PROPNAME, // 4
                                                            Konstanten.WERKBEREICH_PROPNAME, // 5
                                                            PROPERTYNAME_KURZTEXT, // 6
                                                            Konstanten.STATUS_PROPNAME, // 7
                                                            KOSTEN_FIX_PROPNAME, // 8
                                                            KOSTEN_TS_PROPNAME, // 9
                                                            KOSTEN_TA_PROPNAME, // 10
                                                            FBEDARF_PROPNAME, // 11
                                                            LAUFZEIT_PROPNAME, // 12
                                                            RUESTZEIT_PROPNAME, // 13
                                                            BEARBZEIT_PROPNAME, // 14
                                                            STROMRUESTEN_PROPNAME, // 15
                                                            STROMBEARB_PROPNAME, // 16
                                                            SONSTKOSTEN_RUESTEN_PROPNAME, // 17
                                                            SONSTKOSTEN_BEARB_PROPNAME, // 18
                                                            SONSTKOSTEN_FIX_PROPNAME, // 19
                                                            INSTANDKOSTEN_PROPNAME, // 20
                                                            Konstanten.BEMERKHIST_PROPNAME, // 21
                                                            Konstanten.MATCHCODE_PROPNAME, // 22
                                                            KOSTEN_BEARB_PROPNAME, // 23
                                                            KOSTEN_RUEST_PROPNAME, // 24
                                                            Konstanten.UTYP_PROPNAME, // 25
                                                            ANLAGENGUT_PROPNAME, // 26
                                                            KST_PROPNAME // 27



                                                        };
    }

    /// <summary>
    /// Holds pool labels: two local ones, plus shared ones read from Konstanten.
    /// </summary>
    internal sealed class PoolKonstanten
    {
        #region Eigenschaftsnamen
        public static readonly string PROPERTYNAME_KALKNACH = Sprachtools.Translate("Kalkulation nach");
        public static readonly string PROPERTYNAME_RESSEINPLANEN = Sprachtools.Translate("Ress. einplanen");

        #endregion

        /// <summary>
        /// Holds ten entries without index comments. NEU_PROPNAME is at 0, GELOESCHT at 1, and
        /// NUMMER_PROPNAME is last at 9. Each class orders its array differently, so an index has
        /// meaning only within one array.
        /// </summary>
        public static string[] konstArray = new string[]{
                                                            Konstanten.NEU_PROPNAME,
															Konstanten.GELOESCHT,
															Konstanten.MATCHCODE_PROPNAME,
                                                            Konstanten.BEZ_PROPNAME,
                                                            Konstanten.BEMERK_PROPNAME,
                                                            Konstanten.STATUS_PROPNAME,
                                                            Konstanten.UTYP_PROPNAME,
                                                            PROPERTYNAME_KALKNACH,
                                                            PROPERTYNAME_RESSEINPLANEN,
                                                            Konstanten.NUMMER_PROPNAME
                                                        };
    }

    /// <summary>
    /// Holds two local labels, plus shared ones from Konstanten.
    /// </summary>
    internal sealed class WerkbereichKonstanten
    {
        #region Eigenschaftsnamen
        /// <summary>
        /// Translates the same source text as TechnologieKonstanten.PROPERTYNAME_BESCHREIBUNG, but
        /// this field is readonly and that one is not.
        /// </summary>
        public static readonly string PROPERTYNAME_BESCHREIBUNG = Sprachtools.Translate("Beschreibung");
        public static readonly string PROPERTYNAME_FLAECHENKOSTEN = Sprachtools.Translate("Flächenkosten");

        #endregion

        /// <summary>
        /// Holds seven entries. GELOESCHT comes first and NEU_PROPNAME second, the reverse of the
        /// MaschinenKonstanten and PoolKonstanten arrays, so a position cannot be carried over from
        /// those classes.
        /// </summary>
        public static string[] konstArray = new string[]{
															Konstanten.GELOESCHT,
															Konstanten.NEU_PROPNAME,
															Konstanten.BEZ_PROPNAME,
															Konstanten.SERIENNUMMER_PROPNAME,
															Konstanten.MATCHCODE_PROPNAME,
															PROPERTYNAME_FLAECHENKOSTEN,
															PROPERTYNAME_BESCHREIBUNG
                                                        };
    }

    internal sealed class ArbeitskraftGruppeKonstanten
    {
        #region Eigenschaftsnamen
        /// <summary>
        /// The only local label of this class; every other entry in its array comes from
        /// Konstanten.
        /// </summary>
        public static readonly string SPEZIFIKATION_PROPNAME = Sprachtools.Translate("Spezifikation");
        #endregion


        /// <summary>
        /// Holds seven entries, from GELOESCHT at 0 to BEMERK_PROPNAME at 6. The closing brace and
        /// the semicolon sit on separate lines but end the same initializer.
        /// </summary>
        public static string[] konstArray = new string[]{
															Konstanten.GELOESCHT,
                                                            Konstanten.NEU_PROPNAME,   
                                                            Konstanten.NUMMER_PROPNAME,
															SPEZIFIKATION_PROPNAME,
															Konstanten.MATCHCODE_PROPNAME,
                                                            Konstanten.STATUS_PROPNAME,
                                                            Konstanten.BEMERK_PROPNAME
               }

                                                        ;
    }


    /// <summary>
    /// Konstanten für das Werkzeug mit Aufstellung der
    /// konstanten Strings
    /// </summary>
    internal sealed class WerkzeugKonstanten
    {
        #region Eigenschaftsnamen
        /// <summary>
        /// These fields are separate from the like-named fields in MaschinenKonstanten.
        /// KOSTEN_TS_PROPNAME and KOSTEN_TA_PROPNAME here translate different source text from
        /// their namesakes there, so the same field name does not give the same label in both
        /// classes.
        /// </summary>
        public static readonly string KST_PROPNAME = Sprachtools.Translate("Kostenstelle");
        public static readonly string KOSTEN_TS_PROPNAME = Sprachtools.Translate("Kosten Bearbeiten");
        public static readonly string KOSTEN_TA_PROPNAME = Sprachtools.Translate("Kosten Rüsten");
        public static readonly string KOSTEN_FIX_PROPNAME = Sprachtools.Translate("Fixe Kosten");
        public static readonly string VORLAUF_BEREITSTELLUNG_PROPNAME = Sprachtools.Translate("Vorlauf Bereitstellung");
        public static readonly string VORLAUF_BESTELLUNG_PROPNAME = Sprachtools.Translate("Vorlauf Bestellung");
        public static readonly string LAGERPLATZ_PROPNAME = Sprachtools.Translate("Lagerplatz");
        public static readonly string LAUFZEIT_PROPNAME = Sprachtools.Translate("Laufzeit");
        public static readonly string RUESTZEIT_PROPNAME = Sprachtools.Translate("Rüstzeit");
        public static readonly string BEARBZEIT_PROPNAME = Sprachtools.Translate("Bearbeitungszeit");
        public static readonly string STROMRUESTEN_PROPNAME = Sprachtools.Translate("Stromverbrauch Rüsten");
        public static readonly string STROMBEARB_PROPNAME = Sprachtools.Translate("Stromverbrauch Bearbeiten");
        public static readonly string SONSTKOSTEN_RUESTEN_PROPNAME = Sprachtools.Translate("Sonstige Kosten Rüsten");
        public static readonly string SONSTKOSTEN_BEARB_PROPNAME = Sprachtools.Translate("Sonstige Kosten Bearbeiten");
        public static readonly string SONSTKOSTEN_FIX_PROPNAME = Sprachtools.Translate("Sonstige Kosten Fix");
        public static readonly string INSTANDKOSTEN_PROPNAME = Sprachtools.Translate("Instandhaltungskosten");
        public static readonly string KOSTEN_BEARB_PROPNAME = Sprachtools.Translate("Kosten beim Bearbeiten");
        public static readonly string KOSTEN_RUEST_PROPNAME = Sprachtools.Translate("Kosten beim Rüsten");
        public static readonly string ANLAGENGUT_PROPNAME = Sprachtools.Translate("Zugew. Anlagengut");
        public static readonly string FBEDARF_PROPNAME = Sprachtools.Translate("Flächenbedarf");

        #endregion

        /// <summary>
        /// Holds 19 entries, from GELOESCHT at 0 to LAGERPLATZ_PROPNAME at 18. Only part of the
        /// labels declared above are listed, so declaring a new label in this class does not add it
        /// to the array; it has to be inserted here as well.
        /// </summary>
        public static string[] konstArray = new string[]{
															Konstanten.GELOESCHT,
                                                            Konstanten.NUMMER_PROPNAME,
                                                            Konstanten.NEU_PROPNAME,
															Konstanten.BEZ_PROPNAME,
															Konstanten.MATCHCODE_PROPNAME,
                                                            Konstanten.STATUS_PROPNAME,
                                                            Konstanten.BEMERK_PROPNAME,
                                                            Konstanten.TYP_PROPNAME,
                                                            Konstanten.UTYP_PROPNAME,
                                                            KST_PROPNAME,
															KOSTEN_TS_PROPNAME,
															KOSTEN_TA_PROPNAME,
															KOSTEN_FIX_PROPNAME,
															Konstanten.WERKBEREICH_PROPNAME,
															VORLAUF_BEREITSTELLUNG_PROPNAME,
															VORLAUF_BESTELLUNG_PROPNAME,
                                                            Konstanten.BEMERK_PROPNAME,
                                                            Konstanten.BEMERKHIST_PROPNAME,
															LAGERPLATZ_PROPNAME
                                                        };
    }

    /// <summary>
    /// Konstanten für die Arbeitskraft mit Aufstellung der
    /// konstanten Strings
    /// </summary>
    internal sealed class ArbeitskraftKonstanten
    {
        #region Eigenschaftsnamen
        /// <summary>
        /// TEAM_PROPNAME, LOHNKOSTEN_PROPNAME and KST_PROPNAME are read by konstArray below, so
        /// they must stay declared above it for the textual-order reason given in
        /// MaschinenKonstanten.
        /// </summary>
        public static readonly string TEAM_PROPNAME = Sprachtools.Translate("Gruppe");
        public static readonly string LOHNKOSTEN_PROPNAME = Sprachtools.Translate("Lohnkosten");
        public static readonly string KST_PROPNAME = Sprachtools.Translate("Kostenstelle");

        #endregion

        /// <summary>
        /// Holds 13 entries, from NEU_PROPNAME at 0 to Konstanten.WERKBEREICH_PROPNAME at 12. The
        /// three local labels sit at 9, 10 and 11, after all the shared ones except
        /// WERKBEREICH_PROPNAME.
        /// </summary>
        public static string[] konstArray = new string[]{
                                                            Konstanten.NEU_PROPNAME,
															Konstanten.GELOESCHT,
															Konstanten.NUMMER_PROPNAME,
															Konstanten.BEZ_PROPNAME,
															Konstanten.MATCHCODE_PROPNAME,
                                                            Konstanten.STATUS_PROPNAME,
                                                            Konstanten.UTYP_PROPNAME,
                                                            Konstanten.BEMERK_PROPNAME,
                                                            Konstanten.BEMERKHIST_PROPNAME,
														    TEAM_PROPNAME,
                                                            LOHNKOSTEN_PROPNAME,
                                                            KST_PROPNAME,
                                                            Konstanten.WERKBEREICH_PROPNAME
                                                        };
    }
    /// <summary>
    /// The six labels under the region below are combined into one ordered list in konstArray.
    /// </summary>
    internal sealed class InformationKonstanten
    {
        #region Auswahlliste für das Changedatum

        /// <summary>
        /// The labels combine three activities, Inspektion, Wartung and Prüflauf, with two kinds of
        /// interval, nach Menge and nach Wochen.
        /// </summary>
        public static readonly String INSPEKTMENGE_PROPNAME = Sprachtools.Translate("Inspektion nach Menge");
        public static readonly String INSPEKTWOCHEN_PROPNAME = Sprachtools.Translate("Inspektion nach Wochen");
        public static readonly String WARTUNGMENGE_PROPNAME = Sprachtools.Translate("Wartung nach Menge");
        public static readonly String WARTUNGWOCHEN_PROPNAME = Sprachtools.Translate("Wartung nach Wochen");
        public static readonly String PRUEFLAUFMENGE_PROPNAME = Sprachtools.Translate("Prüflauf nach Menge");
        public static readonly String PRUEFLAUFWOCHEN_PROPNAME = Sprachtools.Translate("Prüflauf nach Wochen");

        #endregion

        /// <summary>
        /// Entries alternate between the Menge and Wochen variants of each activity: indices 0, 2
        /// and 4 hold the "nach Menge" labels and 1, 3 and 5 the "nach Wochen" labels. So index / 2
        /// gives the activity (0 Inspektion, 1 Wartung, 2 Prüflauf) and index % 2 gives the
        /// interval kind. For example, index 3 gives 3 / 2 = 1 and 3 % 2 = 1, which is
        /// WARTUNGWOCHEN_PROPNAME.
        /// </summary>
        public static string[] konstArray = new string[] { 
                                                             INSPEKTMENGE_PROPNAME, // 0
                                                             INSPEKTWOCHEN_PROPNAME, // 1
                                                             WARTUNGMENGE_PROPNAME, // 2
                                                             WARTUNGWOCHEN_PROPNAME, // 3
                                                             PRUEFLAUFMENGE_PROPNAME, // 4
                                                             PRUEFLAUFWOCHEN_PROPNAME // 5
                                                        };
    }
}
