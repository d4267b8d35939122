/*
 * Converts a document object to and from one row of a DataTable inside a DataSet, using a shared
 * set of uppercased column names for both directions. AddBelegBase writes: on its first call it
 * creates the table and adds it to the DataSet, and each call appends one row for the given
 * document. The constructor reads: it takes one row by index and copies every column back into
 * public fields. Flags are stored as 1/0 integers, dates as strings, lookup objects as numeric IDs
 * and the currency as its short code. Writer and reader therefore depend on the same names and
 * column types.
 */
using System;
using System.Data;

using DatabaseLibrary;
using static Fenvito.Dal.Schema.Tables;

using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.SpecialControls.Einheiten;

using WaWi.Belege.Base;

using Tools;

namespace WaWi.Belege.ImportExport
{
    /// <summary>
    /// Flat holder for one document row. The public fields mirror the columns one to one, but they
    /// are filled only by the constructor. AddBelegBase reads from a BelegBase and never from these
    /// fields, so the two directions share only the column names and storage types.
    /// </summary>
    public class BelegBaseXML
    {
        /// <summary>
        /// The table name is uppercased like the column names. AddBelegBase looks the table up in
        /// DataSet.Tables by this exact string, so any existing table with this name is reused
        /// rather than rebuilt.
        /// </summary>
        static public readonly string TableName = Einkaufbeleg.TableName.ToUpper();

        /// <summary>
        /// Most column names are the schema column names uppercased, so writer and reader use the
        /// same key. Renaming a schema column changes the exported name, and rows written under the
        /// old name then no longer match on import.
        /// </summary>
        static public readonly string ColName_BelegID = Einkaufbeleg.BelegID.ColumnName.ToUpper();
        static public readonly string ColName_AnschriftID = Einkaufbeleg.AnschriftID.ColumnName.ToUpper();
        static public readonly string ColName_ZahlungsBedID = Einkaufbeleg.ZahlungsBedID.ColumnName.ToUpper();
        /// <summary>
        /// This name is a literal uppercased at startup, not taken from the schema, so schema
        /// changes do not affect it.
        /// </summary>
        static public readonly string ColName_BankverbindungID = "BankVerbindungID".ToUpper();
        /// <summary>
        /// This literal name holds the currency short code (Kurzbez), not an ID. The constructor
        /// resolves it back to a currency object.
        /// </summary>
        static public readonly string ColName_Waehrung = "_WAEHRUNG";
        static public readonly string ColName_AngebotAblehnungsgrundID = Einkaufbeleg.AngebotAblehnungsgrundID.ColumnName.ToUpper();
        static public readonly string ColName_Chance = Einkaufbeleg.Chance.ColumnName.ToUpper();
        static public readonly string ColName_BelegNummer = Einkaufbeleg.BelegNummer.ColumnName.ToUpper();
        static public readonly string ColName_BelegNummer2 = Einkaufbeleg.BelegNummer2.ColumnName.ToUpper();
        static public readonly string ColName_BelegTyp = Einkaufbeleg.BelegTyp.ColumnName.ToUpper();
        /// <summary>
        /// These three literal names hold the tax rates taken from slots 0, 1 and 2 of the
        /// document's Steuerschlüssel array. They are rates, not key IDs.
        /// </summary>
        static public readonly string ColName_fpStSchlSatz1 = "_FPSTSCHLSATZ1";
        static public readonly string ColName_fpStSchlSatz2 = "_FPSTSCHLSATZ2";
        static public readonly string ColName_fpStSchlSatz3 = "_FPSTSCHLSATZ3";
        static public readonly string ColName_fpRabatt = Einkaufbeleg.fpRabatt.ColumnName.ToUpper();
        /// <summary>
        /// This literal name is not derived from the schema, unlike its neighbours.
        /// </summary>
        static public readonly string ColName_fpEnergieZuschlag = "FPENERGIEZUSCHLAG";
        static public readonly string ColName_fpSteuerBetrag = Einkaufbeleg.fpSteuerBetrag.ColumnName.ToUpper();
        static public readonly string ColName_fpGesamtwert = Einkaufbeleg.fpGesamtwert.ColumnName.ToUpper();
        static public readonly string ColName_dateAusgang = Einkaufbeleg.dateAusgang.ColumnName.ToUpper();
        static public readonly string ColName_dateFaellig = Einkaufbeleg.dateFaellig.ColumnName.ToUpper();
        static public readonly string ColName_dateFaellig2 = Einkaufbeleg.dateFaellig2.ColumnName.ToUpper();
        static public readonly string ColName_dateLetzteAenderung = Einkaufbeleg.dateLetzteAenderung.ColumnName.ToUpper();
        static public readonly string ColName_dateErstellung = Einkaufbeleg.dateErstellung.ColumnName.ToUpper();
        static public readonly string ColName_Version = Einkaufbeleg.Version.ColumnName.ToUpper();
        static public readonly string ColName_eZahlungsart = Einkaufbeleg.eZahlungsart.ColumnName.ToUpper();
        static public readonly string ColName_eBruttoNetto = Einkaufbeleg.eBruttoNetto.ColumnName.ToUpper();
        static public readonly string ColName_aNotizen = Einkaufbeleg.aNotizen.ColumnName.ToUpper();
        static public readonly string ColName_aLieferantenBez = Einkaufbeleg.aLieferantenBez.ColumnName.ToUpper();
        static public readonly string ColName_aLieferantenBez2 = Einkaufbeleg.aLieferantenBez2.ColumnName.ToUpper();
        static public readonly string ColName_aLieferantenBez3 = Einkaufbeleg.aLieferantenBez3.ColumnName.ToUpper();
        static public readonly string ColName_aLieferantenAnsp = Einkaufbeleg.aLieferantenAnsp.ColumnName.ToUpper();
        static public readonly string ColName_Kundennummer = Einkaufbeleg.Kundennummer.ColumnName.ToUpper();
        static public readonly string ColName_aFakturahinweis = Einkaufbeleg.aFakturahinweis.ColumnName.ToUpper();
        static public readonly string ColName_aObjektBez = Einkaufbeleg.aObjektBez.ColumnName.ToUpper();
        /// <summary>
        /// This column holds only the number of article positions, not the positions themselves.
        /// </summary>
        static public readonly string ColName_Positionen = Einkaufbeleg.Positionen.ColumnName.ToUpper();
        static public readonly string ColName_bArchiv = Einkaufbeleg.bArchiv.ColumnName.ToUpper();
        static public readonly string ColName_bGebucht = Einkaufbeleg.bGebucht.ColumnName.ToUpper();
        static public readonly string ColName_bBestaetigt = Einkaufbeleg.bBestaetigt.ColumnName.ToUpper();
        static public readonly string ColName_bRechnungErhalten = Einkaufbeleg.bRechnungErhalten.ColumnName.ToUpper();
        static public readonly string ColName_bWareErhalten = Einkaufbeleg.bWareErhalten.ColumnName.ToUpper();
        static public readonly string ColName_bVorgangabgeschlossen = Einkaufbeleg.bVorgangabgeschlossen.ColumnName.ToUpper();
        static public readonly string ColName_bVerbucht = Einkaufbeleg.bVerbucht.ColumnName.ToUpper();
        static public readonly string ColName_bDatevAusgelagert = Einkaufbeleg.bDatevAusgelagert.ColumnName.ToUpper();
        static public readonly string ColName_bVertreterAbgerechnet = Einkaufbeleg.bVertreterAbgerechnet.ColumnName.ToUpper();
        static public readonly string ColName_bKomplettlieferung = Einkaufbeleg.bKomplettlieferung.ColumnName.ToUpper();
        static public readonly string ColName_bKonsignation = Einkaufbeleg.bKonsignation.ColumnName.ToUpper();
        static public readonly string ColName_bDirektLieferung = Einkaufbeleg.bDirektLieferung.ColumnName.ToUpper();
        static public readonly string ColName_bGeschuetzt = Einkaufbeleg.bGeschuetzt.ColumnName.ToUpper();
        static public readonly string ColName_bBezahlt = Einkaufbeleg.bBezahlt.ColumnName.ToUpper();
        static public readonly string ColName_fpProformarechnungsbetrag = Einkaufbeleg.fpProformarechnungsbetrag.ColumnName.ToUpper();
        static public readonly string ColName_fpBezahlt = Einkaufbeleg.fpBezahlt.ColumnName.ToUpper();
        static public readonly string ColName_dateLetzteZahlung = Einkaufbeleg.dateLetzteZahlung.ColumnName.ToUpper();
        static public readonly string ColName_eChargenVorgabe = Einkaufbeleg.eChargenVorgabe.ColumnName.ToUpper();
        static public readonly string ColName_ChargenAddon = Einkaufbeleg.ChargenAddon.ColumnName.ToUpper();
        static public readonly string ColName_eSerialVorgabe = Einkaufbeleg.eSerialVorgabe.ColumnName.ToUpper();
        static public readonly string ColName_SerialAddon = Einkaufbeleg.SerialAddon.ColumnName.ToUpper();
        /// <summary>
        /// This literal name and the next are fixed strings rather than schema lookups.
        /// </summary>
        static public readonly string ColName_eZeichnungsnummerVorgabe = "EZEICHNUNGSNUMMERVORGABE";
        static public readonly string ColName_ZeichnungsAddon = "ZEICHNUNGSADDON";
        static public readonly string ColName_bIsFremdwaehrung = Einkaufbeleg.bIsFremdwaehrung.ColumnName.ToUpper();
        /// <summary>
        /// This literal name holds a date string like the other date columns.
        /// </summary>
        static public readonly string ColName_dateMHD = "DATEMHD";
        static public readonly string ColName_fpKurs = Einkaufbeleg.fpKurs.ColumnName.ToUpper();
        static public readonly string ColName_dateKursVom = Einkaufbeleg.dateKursVom.ColumnName.ToUpper();
        static public readonly string ColName_dateAUbestAm = Einkaufbeleg.dateAUbestAm.ColumnName.ToUpper();
        static public readonly string ColName_PositionsnummernSchrittweite = Einkaufbeleg.PositionsnummernSchrittweite.ColumnName.ToUpper();
        static public readonly string ColName_fpGesamtgewicht = Einkaufbeleg.fpGesamtgewicht.ColumnName.ToUpper();
        /// <summary>
        /// Despite the fp prefix, this column is created as int and holds the ID of the weight
        /// unit, not a weight value.
        /// </summary>
        static public readonly string ColName_fpGesamtgewichtWE = Einkaufbeleg.fpGesamtgewichtWE.ColumnName.ToUpper();
        static public readonly string ColName_dateBestFaellig = Einkaufbeleg.dateBestFaellig.ColumnName.ToUpper();
        static public readonly string ColName_eTypSchluessel = Einkaufbeleg.eTypSchluessel.ColumnName.ToUpper();

        /// <summary>
        /// The constructor assigns every field from here down except StandardlieferanschriftID. The
        /// initializers below only matter for the moment before the constructor body runs.
        /// </summary>
        public WindowsControlLibrary.Belege.BelegTyp BelegTyp;
        public FiBuModul.Base.ZahlungsArt eZahlungsart;
        public WindowsControlLibrary.Belege.BruttoNetto eBruttoNetto;
        public WaWi.Artikel.Serials.ChargenVorgabe eChargenVorgabe;
        public WaWi.Artikel.Serials.SerialVorgabe eSerialVorgabe;
        public WaWi.Artikel.Serials.ZeichnungsnummerVorgabe eZeichnungsnummerVorgabe;
        /// <summary>
        /// Field initializers run before the constructor body on every construction. So
        /// Mandant.Current must be available even though the constructor then replaces this value
        /// with the currency read from the row.
        /// </summary>
        public WindowsControlLibrary.Währungen.Währung Waehrung = WindowsControlLibrary.Mandanten.Mandant.Current.Währung;
        /// <summary>
        /// MinValue is the "no date" default. Among the date fields, only dateAUbestAm can keep it
        /// after construction, when its column is empty or DBNull.
        /// </summary>
        public DateTime dateAUbestAm = DateTime.MinValue;
        public DateTime dateAusgang = DateTime.MinValue;
        public DateTime dateBestFaellig = DateTime.MinValue;
        public DateTime dateErstellung = DateTime.MinValue;
        public DateTime dateFaellig = DateTime.MinValue;
        public DateTime dateFaellig2 = DateTime.MinValue;
        public DateTime dateKursVom = DateTime.MinValue;
        public DateTime dateLetzteAenderung = DateTime.MinValue;
        public DateTime dateLetzteZahlung = DateTime.MinValue;
        public DateTime dateMHD = DateTime.MinValue;
        /// <summary>
        /// The enum is initialised to -1, a value outside the declared names. The constructor
        /// overwrites it with the stored integer.
        /// </summary>
        public WindowsControlLibrary.Belege.TypSchlüssel eTypSchluessel = (WindowsControlLibrary.Belege.TypSchlüssel)(-1);
        public bool bArchiv;
        public bool bBestaetigt;
        public bool bBezahlt;
        public bool bDatevAusgelagert;
        public bool bDirektLieferung;
        public bool bGebucht;
        public bool bGeschuetzt;
        public bool bIsFremdwaehrung;
        public bool bKomplettlieferung;
        public bool bKonsignation;
        public bool bRechnungErhalten;
        public bool bVerbucht;
        public bool bVertreterAbgerechnet;
        public bool bVorgangabgeschlossen;
        public bool bWareErhalten;
        /// <summary>
        /// The decimal fields default to 0 and are overwritten from the row, apart from fpKurs and
        /// fpStSchlSatz1, which have their own initializers.
        /// </summary>
        public decimal fpBezahlt;
        public decimal fpGesamtgewicht;
        public decimal fpGesamtwert;
        /// <summary>
        /// A rate of 1 is the default before the row's stored rate is copied in.
        /// </summary>
        public decimal fpKurs = 1M;
        public decimal fpProformarechnungsbetrag;
        public decimal fpRabatt;
        public decimal fpEnergieZuschlag;
        public decimal fpSteuerBetrag;
        /// <summary>
        /// This initializer queries the FiBu parameters on every construction, even though the
        /// constructor overwrites the value from the _FPSTSCHLSATZ1 column.
        /// </summary>
        public decimal fpStSchlSatz1 = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter().SteuerschlüsselVerkauf.Steuersatz;
        public decimal fpStSchlSatz2;
        public decimal fpStSchlSatz3;
        public int AngebotAblehnungsgrundID;
        public int AnschriftID;
        public int BelegID;
        public int BankverbindungID;
        public int Chance;
        public int ChargenAddon;
        /// <summary>
        /// Holds the weight unit ID, written from Gesamtgewicht.AktEinheit.ID, or 0 when there is
        /// no weight or unit.
        /// </summary>
        public int fpGesamtgewichtWE;
        public int Kundennummer;
        public int Positionen;
        public int PositionsnummernSchrittweite;
        public int SerialAddon;
        public int StandardlieferanschriftID;
        public int Version;
        public int ZahlungsBedID;
        public int ZeichnungsAddon;
        public long BelegNummer;
        /// <summary>
        /// The empty-string defaults are replaced from the row. A DBNull in any of these text
        /// columns makes the (string) cast throw.
        /// </summary>
        public string aFakturahinweis = "";
        public string aNotizen = "";
        public string aLieferantenAnsp = "";
        public string aLieferantenBez = "";
        public string aLieferantenBez2 = "";
        public string aLieferantenBez3 = "";
        public string aObjektBez = "";
        public string BelegNummer2 = "";

        /// <summary>
        /// Reads the row at position Index, counted from 0 in DT.Rows. Every column named above
        /// must exist, and every value except dateAUbestAm must be non-null and of the exact type
        /// AddBelegBase creates, or the read throws. Example: a table with 3 rows accepts Index 0
        /// to 2, and Index 3 throws when Rows is indexed.
        /// </summary>
        public BelegBaseXML(DataTable DT, int Index)
        {
            // DataColumnCollection returns null for an unknown name, and indexing a row with a
            // null column throws ArgumentNullException. The direct (int) cast is an unboxing, so
            // the stored value must be a boxed int: a long or DBNull throws InvalidCastException.
            BelegID = (int)DT.Rows[Index][DT.Columns[ColName_BelegID]];
            AnschriftID = (int)DT.Rows[Index][DT.Columns[ColName_AnschriftID]];
            ZahlungsBedID = (int)DT.Rows[Index][DT.Columns[ColName_ZahlungsBedID]];
            BankverbindungID = (int)DT.Rows[Index][DT.Columns[ColName_BankverbindungID]];
            // The short code written by AddBelegBase is resolved back to a currency object through
            // LoadByKurzbez, with a second argument of true.
            Waehrung = WindowsControlLibrary.Währungen.Währung.LoadByKurzbez((string)DT.Rows[Index][DT.Columns[ColName_Waehrung]], true);
            AngebotAblehnungsgrundID = (int)DT.Rows[Index][DT.Columns[ColName_AngebotAblehnungsgrundID]];
            Chance = (int)DT.Rows[Index][DT.Columns[ColName_Chance]];
            // BelegNummer is stored as long, so it is unboxed as long. Unboxing it as int would
            // throw.
            BelegNummer = (long)DT.Rows[Index][DT.Columns[ColName_BelegNummer]];
            BelegNummer2 = (string)DT.Rows[Index][DT.Columns[ColName_BelegNummer2]];
            // The stored integer is cast straight to the enum without checking whether it is a
            // defined member, so unknown numbers pass through.
            BelegTyp = (WindowsControlLibrary.Belege.BelegTyp)(int)DT.Rows[Index][DT.Columns[ColName_BelegTyp]];
            // This overwrites the default rate set by the field initializer. Slots 2 and 3 hold 0
            // when the written document had no key in that slot.
            fpStSchlSatz1 = (decimal)DT.Rows[Index][DT.Columns[ColName_fpStSchlSatz1]];
            fpStSchlSatz2 = (decimal)DT.Rows[Index][DT.Columns[ColName_fpStSchlSatz2]];
            fpStSchlSatz3 = (decimal)DT.Rows[Index][DT.Columns[ColName_fpStSchlSatz3]];
            fpRabatt = (decimal)DT.Rows[Index][DT.Columns[ColName_fpRabatt]];
            fpEnergieZuschlag = (decimal)DT.Rows[Index][DT.Columns[ColName_fpEnergieZuschlag]];
            fpSteuerBetrag = (decimal)DT.Rows[Index][DT.Columns[ColName_fpSteuerBetrag]];
            fpGesamtwert = (decimal)DT.Rows[Index][DT.Columns[ColName_fpGesamtwert]];
            // Dates are stored as text and parsed by Convert.ToDateTime, which uses the current
            // culture. The text written by DbTools.DateTimeToDBValue must parse under the
            // importing machine's culture, and an empty string throws FormatException.
            dateAusgang = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateAusgang]]);
            dateFaellig = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateFaellig]]);
            dateFaellig2 = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateFaellig2]]);
            dateLetzteAenderung = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateLetzteAenderung]]);
            dateErstellung = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateErstellung]]);
            // Version is copied as a plain integer with no comparison against anything else.
            Version = (int)DT.Rows[Index][DT.Columns[ColName_Version]];
            // Lookup values are stored as numeric IDs and turned back into objects through
            // GetByID.
            eZahlungsart = FiBuModul.Base.ZahlungsArt.GetByID((int)DT.Rows[Index][DT.Columns[ColName_eZahlungsart]]);
            eBruttoNetto = WindowsControlLibrary.Belege.BruttoNetto.GetByID((int)DT.Rows[Index][DT.Columns[ColName_eBruttoNetto]]);
            aNotizen = (string)DT.Rows[Index][DT.Columns[ColName_aNotizen]];
            aLieferantenBez = (string)DT.Rows[Index][DT.Columns[ColName_aLieferantenBez]];
            aLieferantenBez2 = (string)DT.Rows[Index][DT.Columns[ColName_aLieferantenBez2]];
            aLieferantenBez3 = (string)DT.Rows[Index][DT.Columns[ColName_aLieferantenBez3]];
            aLieferantenAnsp = (string)DT.Rows[Index][DT.Columns[ColName_aLieferantenAnsp]];
            // On export this column receives Beleg.Lieferantennummer, so the field named
            // Kundennummer carries that number after a round trip.
            Kundennummer = (int)DT.Rows[Index][DT.Columns[ColName_Kundennummer]];
            aFakturahinweis = (string)DT.Rows[Index][DT.Columns[ColName_aFakturahinweis]];
            aObjektBez = (string)DT.Rows[Index][DT.Columns[ColName_aObjektBez]];
            Positionen = (int)DT.Rows[Index][DT.Columns[ColName_Positionen]];
            // Flags were written as 1 or 0, and only an exact 1 reads as true. Example: a stored 2
            // or -1 gives false, not true.
            bArchiv = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bArchiv]];
            bGebucht = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bGebucht]];
            bBestaetigt = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bBestaetigt]];
            bRechnungErhalten = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bRechnungErhalten]];
            bWareErhalten = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bWareErhalten]];
            bVorgangabgeschlossen = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bVorgangabgeschlossen]];
            bVerbucht = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bVerbucht]];
            bDatevAusgelagert = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bDatevAusgelagert]];
            bVertreterAbgerechnet = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bVertreterAbgerechnet]];
            bKomplettlieferung = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bKomplettlieferung]];
            bKonsignation = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bKonsignation]];
            bDirektLieferung = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bDirektLieferung]];
            bGeschuetzt = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bGeschuetzt]];
            bBezahlt = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bBezahlt]];
            // These amounts are unboxed as decimal, matching the decimal column type created in
            // AddBelegBase.
            fpProformarechnungsbetrag = (decimal)DT.Rows[Index][DT.Columns[ColName_fpProformarechnungsbetrag]];
            fpBezahlt = (decimal)DT.Rows[Index][DT.Columns[ColName_fpBezahlt]];
            dateLetzteZahlung = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateLetzteZahlung]]);
            // AddBelegBase writes 0 when the document has no ChargenVorgabe, so 0 can reach
            // GetByID here. The same holds for SerialVorgabe and ZeichnungsnummerVorgabe below.
            eChargenVorgabe = WaWi.Artikel.Serials.ChargenVorgabe.GetByID((int)DT.Rows[Index][DT.Columns[ColName_eChargenVorgabe]]);
            ChargenAddon = (int)DT.Rows[Index][DT.Columns[ColName_ChargenAddon]];
            eSerialVorgabe = WaWi.Artikel.Serials.SerialVorgabe.GetByID((int)DT.Rows[Index][DT.Columns[ColName_eSerialVorgabe]]);
            SerialAddon = (int)DT.Rows[Index][DT.Columns[ColName_SerialAddon]];
            eZeichnungsnummerVorgabe = WaWi.Artikel.Serials.ZeichnungsnummerVorgabe.GetByID((int)DT.Rows[Index][DT.Columns[ColName_eZeichnungsnummerVorgabe]]);
            ZeichnungsAddon = (int)DT.Rows[Index][DT.Columns[ColName_ZeichnungsAddon]];
            bIsFremdwaehrung = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bIsFremdwaehrung]];
            // The MHD date is parsed like the other unguarded dates, so an empty string here
            // throws.
            dateMHD = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateMHD]]);
            fpKurs = (decimal)DT.Rows[Index][DT.Columns[ColName_fpKurs]];
            dateKursVom = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateKursVom]]);
            // dateAUbestAm is the one guarded date. Convert.ToString returns "" for DBNull, so
            // both DBNull and an empty string skip parsing and keep DateTime.MinValue. Any other
            // text is parsed as usual.
            if (!string.IsNullOrEmpty(Convert.ToString(DT.Rows[Index][DT.Columns[ColName_dateAUbestAm]])))
            {
                dateAUbestAm = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateAUbestAm]]);
            }
            // The step width for position numbers is copied as stored, with no range check.
            PositionsnummernSchrittweite = (int)DT.Rows[Index][DT.Columns[ColName_PositionsnummernSchrittweite]];
            fpGesamtgewicht = (decimal)DT.Rows[Index][DT.Columns[ColName_fpGesamtgewicht]];
            // The unit ID for the total weight is unboxed as int because AddBelegBase creates this
            // column as int.
            fpGesamtgewichtWE = (int)DT.Rows[Index][DT.Columns[ColName_fpGesamtgewichtWE]];
            dateBestFaellig = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateBestFaellig]]);
            // The type key is cast back from the integer written by (int)Beleg.TypSchlüssel, with
            // no check that it is a defined member.
            eTypSchluessel = (WindowsControlLibrary.Belege.TypSchlüssel)(int)DT.Rows[Index][DT.Columns[ColName_eTypSchluessel]];

        }

        /// <summary>
        /// Appends one row describing Beleg to the document table in DS, creating that table on the
        /// first call. Call it once per document to put several documents into one table. The
        /// Fakturahinweis flag decides whether the invoice note text is exported or replaced by an
        /// empty string.
        /// </summary>
        static public void AddBelegBase(DataSet DS, BelegBase Beleg, bool Fakturahinweis)
        {
            // Both branches below assign every one of these column references. The row code after
            // the branches then uses the same DataColumn objects, whether the table was reused or
            // created.
            DataTable DT_Beleg;
            DataColumn ColBelegID, ColAnschriftID, ColZahlungsBedID, ColBankverbindungID, ColWaehrung;
            DataColumn ColAngebotAblehnungsgrundID, ColChance, ColBelegNummer, ColBelegNummer2, ColBelegTyp;
            DataColumn ColfpStSchlSatz1, ColfpStSchlSatz2, ColfpStSchlSatz3, ColfpRabatt, ColfpEnergieZuschlag, ColfpSteuerBetrag, ColfpGesamtwert;
            DataColumn ColdateAusgang, ColdateFaellig, ColdateFaellig2, ColdateLetzteAenderung, ColdateErstellung;
            DataColumn ColVersion, ColeZahlungsart, ColeBruttoNetto;
            DataColumn ColaNotizen, ColaLieferantenBez, ColaLieferantenBez2, ColaLieferantenBez3, ColaLieferantenAnsp;
            DataColumn ColKundennummer, ColaFakturahinweis, ColaObjektBez, ColPositionen;
            DataColumn ColbArchiv, ColbGebucht, ColbBestaetigt, ColbRechnungErhalten, ColbWareErhalten, ColbVorgangabgeschlossen, ColbVerbucht, ColbDatevAusgelagert, ColbVertreterAbgerechnet, ColbKomplettlieferung, ColbKonsignation, ColbDirektLieferung, ColbGeschuetzt, ColbBezahlt;
            DataColumn ColfpProformarechnungsbetrag, ColfpBezahlt, ColdateLetzteZahlung;
            DataColumn ColeChargenVorgabe, ColChargenAddon, ColeSerialVorgabe, ColSerialAddon, ColeZeichnungsnummerVorgabe, ColZeichnungsAddon;
            DataColumn ColbIsFremdwaehrung, ColdateMHD, ColfpKurs, ColdateKursVom, ColdateAUbestAm, ColPositionsnummernSchrittweite, ColfpGesamtgewicht, ColfpGesamtgewichtWE, ColdateBestFaellig;
            DataColumn ColeTypSchluessel;

            // A table found under TableName is reused as is. Its columns are not checked for
            // existence or type, so it must have been created by this method or match its schema.
            if (DS.Tables.Contains(TableName))
            {
                // A missing column yields a null reference here. The failure shows up only later,
                // when a row cell is assigned through that null column and throws.
                DT_Beleg = DS.Tables[TableName];
                ColBelegID = DT_Beleg.Columns[ColName_BelegID];
                ColAnschriftID = DT_Beleg.Columns[ColName_AnschriftID];
                ColZahlungsBedID = DT_Beleg.Columns[ColName_ZahlungsBedID];
                ColBankverbindungID = DT_Beleg.Columns[ColName_BankverbindungID];
                ColWaehrung = DT_Beleg.Columns[ColName_Waehrung];
                ColAngebotAblehnungsgrundID = DT_Beleg.Columns[ColName_AngebotAblehnungsgrundID];
                ColChance = DT_Beleg.Columns[ColName_Chance];
                ColBelegNummer = DT_Beleg.Columns[ColName_BelegNummer];
                ColBelegNummer2 = DT_Beleg.Columns[ColName_BelegNummer2];
                ColBelegTyp = DT_Beleg.Columns[ColName_BelegTyp];
                ColfpStSchlSatz1 = DT_Beleg.Columns[ColName_fpStSchlSatz1];
                ColfpStSchlSatz2 = DT_Beleg.Columns[ColName_fpStSchlSatz2];
                ColfpStSchlSatz3 = DT_Beleg.Columns[ColName_fpStSchlSatz3];
                ColfpRabatt = DT_Beleg.Columns[ColName_fpRabatt];
                ColfpEnergieZuschlag = DT_Beleg.Columns[ColName_fpEnergieZuschlag];
                ColfpSteuerBetrag = DT_Beleg.Columns[ColName_fpSteuerBetrag];
                ColfpGesamtwert = DT_Beleg.Columns[ColName_fpGesamtwert];
                ColdateAusgang = DT_Beleg.Columns[ColName_dateAusgang];
                ColdateFaellig = DT_Beleg.Columns[ColName_dateFaellig];
                ColdateFaellig2 = DT_Beleg.Columns[ColName_dateFaellig2];
                ColdateLetzteAenderung = DT_Beleg.Columns[ColName_dateLetzteAenderung];
                ColdateErstellung = DT_Beleg.Columns[ColName_dateErstellung];
                ColVersion = DT_Beleg.Columns[ColName_Version];
                ColeZahlungsart = DT_Beleg.Columns[ColName_eZahlungsart];
                ColeBruttoNetto = DT_Beleg.Columns[ColName_eBruttoNetto];
                ColaNotizen = DT_Beleg.Columns[ColName_aNotizen];
                ColaLieferantenBez = DT_Beleg.Columns[ColName_aLieferantenBez];
                ColaLieferantenBez2 = DT_Beleg.Columns[ColName_aLieferantenBez2];
                ColaLieferantenBez3 = DT_Beleg.Columns[ColName_aLieferantenBez3];
                ColaLieferantenAnsp = DT_Beleg.Columns[ColName_aLieferantenAnsp];
                ColKundennummer = DT_Beleg.Columns[ColName_Kundennummer];
                ColaFakturahinweis = DT_Beleg.Columns[ColName_aFakturahinweis];
                ColaObjektBez = DT_Beleg.Columns[ColName_aObjektBez];
                ColPositionen = DT_Beleg.Columns[ColName_Positionen];
                ColbArchiv = DT_Beleg.Columns[ColName_bArchiv]; ;
                ColbGebucht = DT_Beleg.Columns[ColName_bGebucht];
                ColbBestaetigt = DT_Beleg.Columns[ColName_bBestaetigt];
                ColbRechnungErhalten = DT_Beleg.Columns[ColName_bRechnungErhalten];
                ColbWareErhalten = DT_Beleg.Columns[ColName_bWareErhalten];
                ColbVorgangabgeschlossen = DT_Beleg.Columns[ColName_bVorgangabgeschlossen];
                ColbVerbucht = DT_Beleg.Columns[ColName_bVerbucht];
                ColbDatevAusgelagert = DT_Beleg.Columns[ColName_bDatevAusgelagert];
                ColbVertreterAbgerechnet = DT_Beleg.Columns[ColName_bVertreterAbgerechnet];
                ColbKomplettlieferung = DT_Beleg.Columns[ColName_bKomplettlieferung];
                ColbKonsignation = DT_Beleg.Columns[ColName_bKonsignation];
                ColbDirektLieferung = DT_Beleg.Columns[ColName_bDirektLieferung];
                ColbGeschuetzt = DT_Beleg.Columns[ColName_bGeschuetzt];
                ColbBezahlt = DT_Beleg.Columns[ColName_bBezahlt];
                ColfpProformarechnungsbetrag = DT_Beleg.Columns[ColName_fpProformarechnungsbetrag];
                ColfpBezahlt = DT_Beleg.Columns[ColName_fpBezahlt];
                ColdateLetzteZahlung = DT_Beleg.Columns[ColName_dateLetzteZahlung];
                ColeChargenVorgabe = DT_Beleg.Columns[ColName_eChargenVorgabe];
                ColChargenAddon = DT_Beleg.Columns[ColName_ChargenAddon];
                ColeSerialVorgabe = DT_Beleg.Columns[ColName_eSerialVorgabe];
                ColSerialAddon = DT_Beleg.Columns[ColName_SerialAddon];
                ColeZeichnungsnummerVorgabe = DT_Beleg.Columns[ColName_eZeichnungsnummerVorgabe];
                ColZeichnungsAddon = DT_Beleg.Columns[ColName_ZeichnungsAddon];
                ColbIsFremdwaehrung = DT_Beleg.Columns[ColName_bIsFremdwaehrung];
                ColfpKurs = DT_Beleg.Columns[ColName_fpKurs];
                ColdateKursVom = DT_Beleg.Columns[ColName_dateKursVom];
                ColdateMHD = DT_Beleg.Columns[ColName_dateMHD];
                ColdateAUbestAm = DT_Beleg.Columns[ColName_dateAUbestAm];
                ColPositionsnummernSchrittweite = DT_Beleg.Columns[ColName_PositionsnummernSchrittweite];
                ColfpGesamtgewicht = DT_Beleg.Columns[ColName_fpGesamtgewicht];
                ColfpGesamtgewichtWE = DT_Beleg.Columns[ColName_fpGesamtgewichtWE];
                ColdateBestFaellig = DT_Beleg.Columns[ColName_dateBestFaellig];
                ColeTypSchluessel = DT_Beleg.Columns[ColName_eTypSchluessel];
            }
            else
            {
                // A new table is created with column types that match the casts in the
                // constructor: int, long, decimal and string. Changing a type here requires
                // changing the matching cast there, or import fails at unboxing.
                DT_Beleg = new DataTable(TableName);
                ColBelegID = DT_Beleg.Columns.Add(ColName_BelegID, typeof(int));
                ColAnschriftID = DT_Beleg.Columns.Add(ColName_AnschriftID, typeof(int));
                ColZahlungsBedID = DT_Beleg.Columns.Add(ColName_ZahlungsBedID, typeof(int));
                ColBankverbindungID = DT_Beleg.Columns.Add(ColName_BankverbindungID, typeof(int));
                ColWaehrung = DT_Beleg.Columns.Add(ColName_Waehrung, typeof(string));
                ColAngebotAblehnungsgrundID = DT_Beleg.Columns.Add(ColName_AngebotAblehnungsgrundID, typeof(int));
                ColChance = DT_Beleg.Columns.Add(ColName_Chance, typeof(int));
                // BelegNummer is the one long column, so the constructor unboxes it with a (long)
                // cast.
                ColBelegNummer = DT_Beleg.Columns.Add(ColName_BelegNummer, typeof(long));
                ColBelegNummer2 = DT_Beleg.Columns.Add(ColName_BelegNummer2, typeof(string));
                ColBelegTyp = DT_Beleg.Columns.Add(ColName_BelegTyp, typeof(int));
                ColfpStSchlSatz1 = DT_Beleg.Columns.Add(ColName_fpStSchlSatz1, typeof(decimal));
                ColfpStSchlSatz2 = DT_Beleg.Columns.Add(ColName_fpStSchlSatz2, typeof(decimal));
                ColfpStSchlSatz3 = DT_Beleg.Columns.Add(ColName_fpStSchlSatz3, typeof(decimal));
                ColfpRabatt = DT_Beleg.Columns.Add(ColName_fpRabatt, typeof(decimal));
                ColfpEnergieZuschlag = DT_Beleg.Columns.Add(ColName_fpEnergieZuschlag, typeof(decimal));
                ColfpSteuerBetrag = DT_Beleg.Columns.Add(ColName_fpSteuerBetrag, typeof(decimal));
                ColfpGesamtwert = DT_Beleg.Columns.Add(ColName_fpGesamtwert, typeof(decimal));
                // Date columns are typed string. They receive the result of
                // DbTools.DateTimeToDBValue, which the constructor later parses with
                // Convert.ToDateTime.
                ColdateAusgang = DT_Beleg.Columns.Add(ColName_dateAusgang, typeof(string));
                ColdateFaellig = DT_Beleg.Columns.Add(ColName_dateFaellig, typeof(string));
                ColdateFaellig2 = DT_Beleg.Columns.Add(ColName_dateFaellig2, typeof(string));
                ColdateLetzteAenderung = DT_Beleg.Columns.Add(ColName_dateLetzteAenderung, typeof(string));
                ColdateErstellung = DT_Beleg.Columns.Add(ColName_dateErstellung, typeof(string));
                ColVersion = DT_Beleg.Columns.Add(ColName_Version, typeof(int));
                ColeZahlungsart = DT_Beleg.Columns.Add(ColName_eZahlungsart, typeof(int));
                ColeBruttoNetto = DT_Beleg.Columns.Add(ColName_eBruttoNetto, typeof(int));
                ColaNotizen = DT_Beleg.Columns.Add(ColName_aNotizen, typeof(string));
                ColaLieferantenBez = DT_Beleg.Columns.Add(ColName_aLieferantenBez, typeof(string));
                ColaLieferantenBez2 = DT_Beleg.Columns.Add(ColName_aLieferantenBez2, typeof(string));
                ColaLieferantenBez3 = DT_Beleg.Columns.Add(ColName_aLieferantenBez3, typeof(string));
                ColaLieferantenAnsp = DT_Beleg.Columns.Add(ColName_aLieferantenAnsp, typeof(string));
                ColKundennummer = DT_Beleg.Columns.Add(ColName_Kundennummer, typeof(int));
                ColaFakturahinweis = DT_Beleg.Columns.Add(ColName_aFakturahinweis, typeof(string));
                ColaObjektBez = DT_Beleg.Columns.Add(ColName_aObjektBez, typeof(string));
                ColPositionen = DT_Beleg.Columns.Add(ColName_Positionen, typeof(int));
                // Boolean flags are stored in int columns as 1 or 0 rather than as bool.
                ColbArchiv = DT_Beleg.Columns.Add(ColName_bArchiv, typeof(int));
                ColbGebucht = DT_Beleg.Columns.Add(ColName_bGebucht, typeof(int));
                ColbBestaetigt = DT_Beleg.Columns.Add(ColName_bBestaetigt, typeof(int));
                ColbRechnungErhalten = DT_Beleg.Columns.Add(ColName_bRechnungErhalten, typeof(int));
                ColbWareErhalten = DT_Beleg.Columns.Add(ColName_bWareErhalten, typeof(int));
                ColbVorgangabgeschlossen = DT_Beleg.Columns.Add(ColName_bVorgangabgeschlossen, typeof(int));
                ColbVerbucht = DT_Beleg.Columns.Add(ColName_bVerbucht, typeof(int));
                ColbDatevAusgelagert = DT_Beleg.Columns.Add(ColName_bDatevAusgelagert, typeof(int));
                ColbVertreterAbgerechnet = DT_Beleg.Columns.Add(ColName_bVertreterAbgerechnet, typeof(int));
                ColbKomplettlieferung = DT_Beleg.Columns.Add(ColName_bKomplettlieferung, typeof(int));
                ColbKonsignation = DT_Beleg.Columns.Add(ColName_bKonsignation, typeof(int));
                ColbDirektLieferung = DT_Beleg.Columns.Add(ColName_bDirektLieferung, typeof(int));
                ColbGeschuetzt = DT_Beleg.Columns.Add(ColName_bGeschuetzt, typeof(int));
                ColbBezahlt = DT_Beleg.Columns.Add(ColName_bBezahlt, typeof(int));
                ColfpProformarechnungsbetrag = DT_Beleg.Columns.Add(ColName_fpProformarechnungsbetrag, typeof(decimal));
                ColfpBezahlt = DT_Beleg.Columns.Add(ColName_fpBezahlt, typeof(decimal));
                ColdateLetzteZahlung = DT_Beleg.Columns.Add(ColName_dateLetzteZahlung, typeof(string));
                ColeChargenVorgabe = DT_Beleg.Columns.Add(ColName_eChargenVorgabe, typeof(int));
                ColChargenAddon = DT_Beleg.Columns.Add(ColName_ChargenAddon, typeof(int));
                ColeSerialVorgabe = DT_Beleg.Columns.Add(ColName_eSerialVorgabe, typeof(int));
                ColSerialAddon = DT_Beleg.Columns.Add(ColName_SerialAddon, typeof(int));
                ColeZeichnungsnummerVorgabe = DT_Beleg.Columns.Add(ColName_eZeichnungsnummerVorgabe, typeof(int));
                ColZeichnungsAddon = DT_Beleg.Columns.Add(ColName_ZeichnungsAddon, typeof(int));
                ColbIsFremdwaehrung = DT_Beleg.Columns.Add(ColName_bIsFremdwaehrung, typeof(int));
                ColfpKurs = DT_Beleg.Columns.Add(ColName_fpKurs, typeof(decimal));
                // Columns are added in a different order than the field list. This is harmless
                // because every access, in both directions, goes by name.
                ColdateKursVom = DT_Beleg.Columns.Add(ColName_dateKursVom, typeof(string));
                ColdateMHD = DT_Beleg.Columns.Add(ColName_dateMHD, typeof(string));
                ColdateAUbestAm = DT_Beleg.Columns.Add(ColName_dateAUbestAm, typeof(string));
                ColPositionsnummernSchrittweite = DT_Beleg.Columns.Add(ColName_PositionsnummernSchrittweite, typeof(int));
                ColfpGesamtgewicht = DT_Beleg.Columns.Add(ColName_fpGesamtgewicht, typeof(decimal));
                // This int column holds the weight unit ID, even though its name has the fp prefix
                // used for decimal amounts.
                ColfpGesamtgewichtWE = DT_Beleg.Columns.Add(ColName_fpGesamtgewichtWE, typeof(int));
                ColdateBestFaellig = DT_Beleg.Columns.Add(ColName_dateBestFaellig, typeof(string));
                ColeTypSchluessel = DT_Beleg.Columns.Add(ColName_eTypSchluessel, typeof(int));

                // The table is added to the DataSet only when it was newly created. Later calls
                // find it through the Contains check and reuse it.
                DS.Tables.Add(DT_Beleg);
            }

            // NewRow takes the table's current schema. The row is not part of the table until
            // Rows.Add at the end.
            DataRow NewDataRow = DT_Beleg.NewRow();
            NewDataRow[ColBelegID] = Beleg.ID;
            // A document without an address is exported with AnschriftID 0.
            NewDataRow[ColAnschriftID] = Beleg.Anschrift == null ? 0 : Beleg.Anschrift.ID;
            // Zahlungsbedingung is dereferenced without a null check, so the document must have
            // one set.
            NewDataRow[ColZahlungsBedID] = Beleg.Zahlungsbedingung.ID;
            // A missing bank connection is written as -1, not 0, unlike the other missing IDs in
            // this method.
            NewDataRow[ColBankverbindungID] = Beleg.Bankverbindung != null ? Beleg.Bankverbindung.BankverbindungID : -1;
            // A document without a currency falls back to the current Mandant's currency, so the
            // column always holds a short code that LoadByKurzbez can resolve.
            NewDataRow[ColWaehrung] = Beleg.Währung == null ? WindowsControlLibrary.Mandanten.Mandant.Current.Währung.Kurzbez : Beleg.Währung.Kurzbez;
            // The AngebotsStatusID property is what goes into the column named
            // AngebotAblehnungsgrundID.
            NewDataRow[ColAngebotAblehnungsgrundID] = Beleg.AngebotsStatusID;
            NewDataRow[ColChance] = Beleg.Chance;
            NewDataRow[ColBelegNummer] = Beleg.BelegNummer;
            NewDataRow[ColBelegNummer2] = Beleg.BelegNummer2;
            NewDataRow[ColBelegTyp] = (int)Beleg.BelegTyp;
            // The three tax-rate columns take slots 0 to 2 of Steuerschlüssel. A short array or a
            // null slot falls back to the FiBu sales tax rate for slot 0 and to 0 for slots 1 and
            // 2. Example: a one-element array with rate 7 writes 7, 0, 0, and an empty array
            // writes the default rate, 0, 0.
            NewDataRow[ColfpStSchlSatz1] = Beleg.Steuerschlüssel.Length > 0 && Beleg.Steuerschlüssel[0] != null ? Beleg.Steuerschlüssel[0].Steuersatz : FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter().SteuerschlüsselVerkauf.Steuersatz;
            NewDataRow[ColfpStSchlSatz2] = Beleg.Steuerschlüssel.Length > 1 && Beleg.Steuerschlüssel[1] != null ? Beleg.Steuerschlüssel[1].Steuersatz : 0;
            NewDataRow[ColfpStSchlSatz3] = Beleg.Steuerschlüssel.Length > 2 && Beleg.Steuerschlüssel[2] != null ? Beleg.Steuerschlüssel[2].Steuersatz : 0;
            // Amounts are copied unchanged into decimal columns, with no rounding or currency
            // conversion.
            NewDataRow[ColfpRabatt] = Beleg.BelegRabatt;
            NewDataRow[ColfpEnergieZuschlag] = Beleg.EnergiekostenZuschlag;
            NewDataRow[ColfpSteuerBetrag] = Beleg.SteuerBetrag;
            NewDataRow[ColfpGesamtwert] = Beleg.Gesamtwert;
            // A null date object is written as the DB value of DateTime.MinValue rather than as
            // DBNull. The column therefore holds text that the constructor's Convert.ToDateTime
            // must be able to parse.
            NewDataRow[ColdateAusgang] = Beleg.BelegDatum == null ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue (Beleg.BelegDatum.Datum);
            NewDataRow[ColdateFaellig] = Beleg.FälligkeitsDatum == null ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue (Beleg.FälligkeitsDatum.Datum);
            NewDataRow[ColdateFaellig2] = Beleg.FälligkeitsDatum2 == null ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue (Beleg.FälligkeitsDatum2.Datum);
            NewDataRow[ColdateLetzteAenderung] = Beleg.Geändert == null ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue (Beleg.Geändert.Datum);
            NewDataRow[ColdateErstellung] = Beleg.Erstellt == null ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue (Beleg.Erstellt.Datum);
            // Version is written as the document holds it and read back unchanged.
            NewDataRow[ColVersion] = Beleg.Version;
            // Zahlungsart and BruttoNetto are dereferenced without null checks. Only their IDs are
            // stored, and GetByID turns them back into objects on import.
            NewDataRow[ColeZahlungsart] = Beleg.Zahlungsart.ID;
            NewDataRow[ColeBruttoNetto] = Beleg.BruttoNetto.ID;
            NewDataRow[ColaNotizen] = Beleg.Notizen;
            NewDataRow[ColaLieferantenBez] = Beleg.LieferantenBez;
            NewDataRow[ColaLieferantenBez2] = Beleg.LieferantenBez2;
            NewDataRow[ColaLieferantenBez3] = Beleg.LieferantenBez3;
            NewDataRow[ColaLieferantenAnsp] = Beleg.LieferantenAnsp;
            // The document's Lieferantennummer is written into the column named Kundennummer.
            NewDataRow[ColKundennummer] = Beleg.Lieferantennummer;
            // With Fakturahinweis false the column still gets a value, an empty string, so the
            // constructor's (string) cast still succeeds.
            NewDataRow[ColaFakturahinweis] = Fakturahinweis ? Beleg.Fakturahinweis : "";
            NewDataRow[ColaObjektBez] = Beleg.ObjektBezeichnung;
            // Only the count of article positions is written, as an int.
            NewDataRow[ColPositionen] = Beleg.ArtikelPositionen.Count;
            // Each flag is written as 1 or 0, which the constructor reads back by comparing with
            // 1.
            NewDataRow[ColbArchiv] = Beleg.Archiv ? 1 : 0;
            // The Abgeschlossen property is written to the bGebucht column.
            NewDataRow[ColbGebucht] = Beleg.Abgeschlossen ? 1 : 0;
            NewDataRow[ColbBestaetigt] = Beleg.Bestätigt ? 1 : 0;
            NewDataRow[ColbRechnungErhalten] = Beleg.RechnungErhalten ? 1 : 0;
            NewDataRow[ColbWareErhalten] = Beleg.WareErhalten ? 1 : 0;
            NewDataRow[ColbVorgangabgeschlossen] = Beleg.VorgangAbgeschlossen ? 1 : 0;
            NewDataRow[ColbVerbucht] = Beleg.Verbucht ? 1 : 0;
            NewDataRow[ColbDatevAusgelagert] = Beleg.DatevAusgelagert ? 1 : 0;
            NewDataRow[ColbVertreterAbgerechnet] = Beleg.VertreterAbgerechnet ? 1 : 0;
            NewDataRow[ColbKomplettlieferung] = Beleg.KomplettLieferung ? 1 : 0;
            NewDataRow[ColbKonsignation] = Beleg.Konsignation ? 1 : 0;
            NewDataRow[ColbDirektLieferung] = Beleg.DirektLieferung ? 1 : 0;
            NewDataRow[ColbGeschuetzt] = Beleg.Geschützt ? 1 : 0;
            NewDataRow[ColbBezahlt] = Beleg.Bezahlt ? 1 : 0;
            NewDataRow[ColfpProformarechnungsbetrag] = Beleg.ProformarechnungBetrag;
            NewDataRow[ColfpBezahlt] = Beleg.BereitsBezahlt;
            // A missing last-payment date is written as the MinValue text, like the other dates.
            NewDataRow[ColdateLetzteZahlung] = Beleg.LetzteZahlung == null ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue (Beleg.LetzteZahlung.Datum);
            // A null ChargenVorgabe, SerialVorgabe or ZeichnungsnummerVorgabe is stored as ID 0,
            // so the column is never DBNull.
            NewDataRow[ColeChargenVorgabe] = Beleg.ChargenVorgabe == null ? 0 : Beleg.ChargenVorgabe.ID;
            NewDataRow[ColChargenAddon] = Beleg.ChargenAddon;
            NewDataRow[ColeSerialVorgabe] = Beleg.SerialVorgabe == null ? 0 : Beleg.SerialVorgabe.ID;
            NewDataRow[ColSerialAddon] = Beleg.SerialAddon;
            NewDataRow[ColeZeichnungsnummerVorgabe] = Beleg.ZeichnungsnummerVorgabe == null ? 0 : Beleg.ZeichnungsnummerVorgabe.ID;
            NewDataRow[ColZeichnungsAddon] = Beleg.ZeichnungsAddon;
            // The foreign-currency flag and the exchange rate are written as they stand, without
            // checking that the currency really differs from the Mandant's.
            NewDataRow[ColbIsFremdwaehrung] = Beleg.IstFremdwährung ? 1 : 0;
            NewDataRow[ColfpKurs] = Beleg.Kurs;
            NewDataRow[ColdateKursVom] = Beleg.KursDatum == null ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue (Beleg.KursDatum.Datum);
            // When AUbestätigtAm is null the MinValue text is written, not an empty string. On
            // import the constructor's empty-string guard does not apply to it, and it is parsed
            // like any other date.
            NewDataRow[ColdateAUbestAm] = Beleg.AUbestätigtAm == null ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue (Beleg.AUbestätigtAm.Datum);
            NewDataRow[ColdateMHD] = Beleg.MHD == null ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue (Beleg.MHD.Datum);
            NewDataRow[ColPositionsnummernSchrittweite] = Beleg.PositionsnummernSchrittweite;
            // Weight value and unit are written as a pair. If either the weight or its current
            // unit is null, both columns get 0, so a value is never exported without its unit ID.
            NewDataRow[ColfpGesamtgewicht] = Beleg.Gesamtgewicht == null || Beleg.Gesamtgewicht.AktEinheit == null ? 0M : Beleg.Gesamtgewicht.Wert;
            NewDataRow[ColfpGesamtgewichtWE] = Beleg.Gesamtgewicht == null || Beleg.Gesamtgewicht.AktEinheit == null ? 0 : Beleg.Gesamtgewicht.AktEinheit.ID;
            NewDataRow[ColdateBestFaellig] = Beleg.FälligkeitsDatumBestätigt == null ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue (Beleg.FälligkeitsDatumBestätigt.Datum);
            // The type key enum is stored as its integer value. The constructor casts it straight
            // back to the enum.
            NewDataRow[ColeTypSchluessel] = (int)Beleg.TypSchlüssel;

            // The row is appended at the end of the table. Its position in DT.Rows is the Index
            // that the constructor later needs to read this document back.
            DT_Beleg.Rows.Add(NewDataRow);
        }
    }
}
