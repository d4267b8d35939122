/*
 * Builds the in-memory table layout for printing a document, and decides per position whether to
 * print its confirmed delivery date. DataSetDefinieren creates a DataSet plus a main table and
 * three sub-report tables, and stores every column object in a field so later code can set values
 * through those fields instead of by name. The fields stay null until this method has run, so it
 * must be called before any row is filled. Most text columns forbid DBNull and default to an empty
 * string, so a value that is never set prints as blank. DruckeBestätigtenLiefertermin is a small
 * check that combines position-level and document-level confirmed dates.
 */
using DatabaseLibrary;
using System;
using WaWi.Belege.Interfaces;

namespace WaWi.Belege.Base
{
    public partial class Belegdruck
    {



        /// <summary>
        /// Each call creates new DataSet and DataTable objects and reassigns every column field, so
        /// rows added before a second call stay in the old tables and old DataColumn references no
        /// longer match the current tables.
        /// </summary>
        private void DataSetDefinieren()
        {
            ds = new System.Data.DataSet("DruckBeleg");
            // The main table and the DataSet share the name "DruckBeleg"; the table's columns
            // combine position data (numbers, texts, prices) with address and transport values.
            dt = new System.Data.DataTable("DruckBeleg");
            dcBelegKürzel = dt.Columns.Add("BelegKuerzel", typeof(string));
            dcDruckBelegSessionID = dt.Columns.Add("DruckBelegSessionID", typeof(int));
            // Column names and field names do not always match: dcBelegID is the column
            // "GaebBelegID" and dcPos is "Positionsnummer", so a lookup by name must use the
            // string given here.
            dcBelegID = dt.Columns.Add("GaebBelegID", typeof(int));
            dcPosID = dt.Columns.Add("BelegPositionsID", typeof(int));
            dcPos = dt.Columns.Add("Positionsnummer", typeof(int));
            dcPositionsanzeige = dt.Columns.Add("aPositionsnummerAnzeige", typeof(string));
            // This pairing recurs throughout the table: with AllowDBNull false and DefaultValue
            // "", dt.NewRow() starts the cell as "" instead of DBNull, so the row can be added
            // even if the filling code never writes this column.
            dcPositionsanzeige.AllowDBNull = false;
            dcPositionsanzeige.DefaultValue = "";
            // This column is explicitly nullable and has no default, so a row may keep DBNull here
            // when no value applies.
            dcBestellungPosID = dt.Columns.Add("BestellungArtikelPositionenID", typeof(int));
            dcBestellungPosID.AllowDBNull = true;
            dcTyp = dt.Columns.Add("aPositionsTyp", typeof(string));
            dcTyp.DefaultValue = "";
            dcTyp.AllowDBNull = false;
            dcTypID = dt.Columns.Add("aPositionsTypID", typeof(string));
            dcTypID.DefaultValue = "";
            dcTypID.AllowDBNull = false;
            // VariantenID starts at 0 rather than DBNull, so a row without a variant still passes
            // the non-null constraint.
            dcVariantenID = dt.Columns.Add("VariantenID", typeof(int));
            dcVariantenID.AllowDBNull = false;
            dcVariantenID.DefaultValue = 0;
            dcNum = dt.Columns.Add("aArtikelnummer", typeof(string));
            dcNum.AllowDBNull = false;
            dcNum.DefaultValue = "";
            dcNum2 = dt.Columns.Add("aArtikelnummer2", typeof(string));
            dcNum2.AllowDBNull = false;
            dcNum2.DefaultValue = "";
            dcKNum = dt.Columns.Add("aKundenartikelnummer", typeof(string));
            dcKNum.AllowDBNull = false;
            dcKNum.DefaultValue = "";
            dcKNumGrafikpfad = dt.Columns.Add("aKundenartikelnummer_Grafikpfad", typeof(string));
            // Unlike its neighbours, this column allows DBNull yet has an empty-string default:
            // new rows start with "", but code may still write DBNull into it explicitly.
            dcStuecklistenSnr = dt.Columns.Add("aStuecklistenSnr", typeof(string));
            dcStuecklistenSnr.AllowDBNull = true;
            dcStuecklistenSnr.DefaultValue = "";
            dcStuecklistenSnrGrafikpfad = dt.Columns.Add("aStuecklistenSnr_Grafikpfad", typeof(string));
            dcBez1 = dt.Columns.Add("aBezeichnung1", typeof(string));
            dcBez1.AllowDBNull = false;
            dcBez1.DefaultValue = "";
            dcBez2 = dt.Columns.Add("aBezeichnung2", typeof(string));
            dcBez2.AllowDBNull = false;
            dcBez2.DefaultValue = "";
            dcLieferantenNummer4BC = dt.Columns.Add("Lieferantennummer_4BC", typeof(string));
            dcLieferantenNummer4BC.AllowDBNull = false;
            dcLieferantenNummer4BC.DefaultValue = "";
            dcLieferantenGrafikpfad = dt.Columns.Add("Lieferantennummer_Grafikpfad", typeof(string));
            dcLieferantenGrafikpfad.AllowDBNull = false;
            dcLieferantenGrafikpfad.DefaultValue = "";
            dcText1 = dt.Columns.Add("aText1", typeof(string));
            dcText1.AllowDBNull = false;
            dcText1.DefaultValue = "";
            dcText2 = dt.Columns.Add("aText2", typeof(string));
            dcText2.AllowDBNull = false;
            dcText2.DefaultValue = "";
            dcEinheit = dt.Columns.Add("aEinheit", typeof(string));
            dcEinheit.AllowDBNull = false;
            dcEinheit.DefaultValue = "";
            dcEntsprichtEinheit = dt.Columns.Add("aEntsprichtEinheit", typeof(string));
            dcEntsprichtEinheit.AllowDBNull = false;
            dcEntsprichtEinheit.DefaultValue = "";
            dcBruttoNetto = dt.Columns.Add("aBruttoNetto", typeof(string));
            dcBruttoNetto.DefaultValue = "";
            // A non-null flag defaulting to false, so weight printing is off unless the filling
            // code turns it on.
            dcGewichtDrucken = dt.Columns.Add("bGewichtDrucken", typeof(bool));
            dcGewichtDrucken.AllowDBNull = false;
            dcGewichtDrucken.DefaultValue = false;
            dcIntraLand = dt.Columns.Add("aIntraLand", typeof(string));
            dcIntraLand.AllowDBNull = false;
            dcIntraLand.DefaultValue = "";
            dcIntraRegion = dt.Columns.Add("aIntraRegion", typeof(string));
            dcIntraRegion.AllowDBNull = false;
            dcIntraRegion.DefaultValue = "";
            dcWarennummer = dt.Columns.Add("aWarennummer", typeof(string));
            dcWarennummer.AllowDBNull = false;
            dcWarennummer.DefaultValue = "";
            // Both weight columns are decimal without a default or null restriction, so they stay
            // DBNull until a value is written.
            dcGesamtgewicht = dt.Columns.Add("fpGesamtgewicht", typeof(decimal));
            dcEinzelgewicht = dt.Columns.Add("fpEinzelgewicht", typeof(decimal));
            dcGewichtEinheit = dt.Columns.Add("aGewichtEinheit", typeof(string));
            dcGewichtEinheit.AllowDBNull = false;
            dcGewichtEinheit.DefaultValue = "";
            dcRohs = dt.Columns.Add("bRohs", typeof(int));
            dcRohs.AllowDBNull = false;
            dcRohs.DefaultValue = false;
            dcLagerbereich = dt.Columns.Add("aLagerbereich", typeof(string));
            dcLagerbereich.AllowDBNull = false;
            dcLagerbereich.DefaultValue = "";
            dcLagerPlatz = dt.Columns.Add("aLagerPlatz", typeof(string));
            dcLagerPlatz.AllowDBNull = false;
            dcLagerPlatz.DefaultValue = "";
            // Despite its fp prefix, the quantity column holds text while the price columns next
            // to it are decimal, so a quantity must be converted to a string before it is stored
            // here; fpEntsprichtMenge below works the same way.
            dcMenge = dt.Columns.Add("fpMenge", typeof(string));
            dcEinzelpreis = dt.Columns.Add("fpEinzelpreis", typeof(decimal));
            dcVerkaufspreis = dt.Columns.Add("fpVerkaufspreis", typeof(decimal));
            dcRabatt = dt.Columns.Add("fpRabatt", typeof(decimal));
            dcGesamtpreis = dt.Columns.Add("fpGesamtpreis", typeof(decimal));
            dcEntsprichtMenge = dt.Columns.Add("fpEntsprichtMenge", typeof(string));
            dcEntsprichtMenge.AllowDBNull = false;
            dcEntsprichtMenge.DefaultValue = "";
            // A non-null decimal defaulting to 0, so an unset equivalent unit price appears as 0
            // rather than as an empty cell.
            dcEntsprichtEinzelpreis = dt.Columns.Add("fpEntsprichtEinzelpreis", typeof(decimal));
            dcEntsprichtEinzelpreis.AllowDBNull = false;
            dcEntsprichtEinzelpreis.DefaultValue = 0;
            dcEinzelpreisPro = dt.Columns.Add("fpEinzelpreisPro", typeof(decimal));
            dcEinzelpreisProEinheit = dt.Columns.Add("aEinzelpreisProEinheit", typeof(string));
            dcEinzelpreisProEinheit.AllowDBNull = false;
            dcEinzelpreisProEinheit.DefaultValue = "";
            // xTeilsumme is a byte column with no default, so it is DBNull until the filling code
            // sets it.
            dcXTeilsumme = dt.Columns.Add("xTeilsumme", typeof(byte));
            dcFormatPositionsTyp = dt.Columns.Add("aFormatTyp", typeof(string));
            dcZuammenhalten = dt.Columns.Add("bZusammenhalten", typeof(bool));
            dcSkonto = dt.Columns.Add("bSkonto", typeof(bool));
            dcSkonto.AllowDBNull = false;
            // bSkonto is the only bool column here that defaults to true; a row that never sets it
            // counts as having a cash discount.
            dcSkonto.DefaultValue = true;
            dcRabattiertePreise = dt.Columns.Add("bRabattiertePreise", typeof(bool));
            dcRabattiertePreise.DefaultValue = false;
            dcReverseCharge = dt.Columns.Add("bReverseCharge", typeof(bool));
            dcReverseCharge.DefaultValue = false;
            // The due-date and MHD columns are strings, so dates must already be formatted as text
            // when stored; dateVersionVon further down is the only DateTime column in this table.
            dcFälligkeitsdatum = dt.Columns.Add("dateFaellig", typeof(string));
            dcFälligkeitsdatum2 = dt.Columns.Add("dateFaellig2", typeof(string));
            dcMHD = dt.Columns.Add("dateMHD", typeof(string));
            // aQuellzeile, aABRInfo and aProformabezug forbid DBNull but have no default, so
            // NewRow leaves them DBNull and adding the row throws NoNullAllowedException unless
            // each is set first; the same holds for aBestellnummer, aZeichnungsnummer,
            // aKundenpositionsnummer and aAlternativ.
            dcQuellzeile = dt.Columns.Add("aQuellzeile", typeof(string));
            dcQuellzeile.AllowDBNull = false;
            dcQuellzeileABR = dt.Columns.Add("aABRInfo", typeof(string));
            dcQuellzeileABR.AllowDBNull = false;
            dcProformabezug = dt.Columns.Add("aProformabezug", typeof(string));
            dcProformabezug.AllowDBNull = false;
            // Both document-number value columns and their Grafikpfad companions have no
            // restrictions or defaults, so any of them may stay DBNull.
            dcBelegnummer1_4BC = dt.Columns.Add("aBelegnummer1_4BC", typeof(string));
            dcBelegnummer2_4BC = dt.Columns.Add("aBelegnummer2_4BC", typeof(string));
            dcBelegnummer1_Grafikpfad = dt.Columns.Add("aBelegnummer1_Grafikpfad", typeof(string));
            dcBelegnummer2_Grafikpfad = dt.Columns.Add("aBelegnummer2_Grafikpfad", typeof(string));
            dcBestellnummer = dt.Columns.Add("aBestellnummer", typeof(string));
            dcBestellnummer.AllowDBNull = false;
            dcBestellnummer4BC = dt.Columns.Add("aBestellnummer4BC", typeof(string));
            dcZeichnungsnummer = dt.Columns.Add("aZeichnungsnummer", typeof(string));
            dcZeichnungsnummer.AllowDBNull = false;
            dcZeichnungsnummer4BC = dt.Columns.Add("aZeichnungsnummer4BC", typeof(string));
            dcKundenposition = dt.Columns.Add("aKundenpositionsnummer", typeof(string));
            dcKundenposition.AllowDBNull = false;
            dcAlternativ = dt.Columns.Add("aAlternativ", typeof(string));
            dcAlternativ.AllowDBNull = false;
            dcObjekt = dt.Columns.Add("aObjekt", typeof(string));
            dcObjekt.AllowDBNull = false;
            dcObjekt.DefaultValue = "";
            dcProjekt = dt.Columns.Add("aProjekt", typeof(string));
            dcProjekt.AllowDBNull = false;
            dcProjekt.DefaultValue = "";
            dcProjektNR = dt.Columns.Add("aProjektNR", typeof(string));
            dcProjektNR.AllowDBNull = false;
            dcProjektNR.DefaultValue = "";
            dcAngebotsnummer = dt.Columns.Add("aAngebotsnummer", typeof(string));
            dcAngebotsnummer.AllowDBNull = false;
            dcAngebotsnummer.DefaultValue = "";
            dcBereitsgeliefert = dt.Columns.Add("aBereitsgeliefert", typeof(string));
            dcBereitsgeliefert.AllowDBNull = false;
            dcBereitsgeliefert.DefaultValue = "";
            dcAbrufGesamtmenge = dt.Columns.Add("aAbrufGesamtmenge", typeof(string));
            dcAbrufGesamtmenge.AllowDBNull = false;
            dcAbrufGesamtmenge.DefaultValue = "";
            dcAbgerufeneMenge = dt.Columns.Add("aAbgerufeneMenge", typeof(string));
            dcAbgerufeneMenge.AllowDBNull = false;
            dcAbgerufeneMenge.DefaultValue = "";
            dcZugeordneterGP = dt.Columns.Add("aZugeordneterGP", typeof(string));
            dcZugeordneterGP.AllowDBNull = false;
            dcZugeordneterGP.DefaultValue = "";
            // Like bRohs, this flag column is typed int, not bool, so code that reads or writes it
            // must use an integer value.
            dcChargentabelleAnzeigen = dt.Columns.Add("bChargentabelleAnzeigen", typeof(int));
            dcChargentabelleAnzeigen.AllowDBNull = false;
            dcChargentabelleAnzeigen.DefaultValue = false;
            // Image bytes are optional; a row without a picture keeps DBNull here.
            dcBild = dt.Columns.Add("blobBild", typeof(byte[]));
            dcBild.AllowDBNull = true;
            dcFA_Bemerkung = dt.Columns.Add("aFA_Bemerkung", typeof(string));
            dcFA_Bemerkung.AllowDBNull = false;
            dcFA_Bemerkung.DefaultValue = "";
            
            // Delivery address, contact person and address type all default to "", so a row
            // without address data still passes the non-null constraints.
            dcLieferanschrift = dt.Columns.Add("aLieferanschrift", typeof(string));
            dcLieferanschrift.AllowDBNull = false;
            dcLieferanschrift.DefaultValue = "";
            dcAnsprechpartner = dt.Columns.Add("aAnsprechpartner", typeof(string));
            dcAnsprechpartner.AllowDBNull = false;
            dcAnsprechpartner.DefaultValue = "";
            dcAnschriftTyp = dt.Columns.Add("aAnschriftTyp", typeof(string));
            dcAnschriftTyp.AllowDBNull = false;
            dcAnschriftTyp.DefaultValue = "";

            // The six transport and shipping columns follow the same non-null, empty-default
            // pattern.
            dcTransportdienst = dt.Columns.Add("aTransportdienst", typeof(string));
            dcTransportdienst.AllowDBNull = false;
            dcTransportdienst.DefaultValue = "";
            dcTransportart = dt.Columns.Add("aTransportart", typeof(string));
            dcTransportart.AllowDBNull = false;
            dcTransportart.DefaultValue = "";
            dcLieferbedingung = dt.Columns.Add("aLieferbedingung", typeof(string));
            dcLieferbedingung.AllowDBNull = false;
            dcLieferbedingung.DefaultValue = "";
            dcVersandinfo = dt.Columns.Add("aVersandinfo", typeof(string));
            dcVersandinfo.AllowDBNull = false;
            dcVersandinfo.DefaultValue = "";
            dcPaketnummer = dt.Columns.Add("aPaketnummer", typeof(string));
            dcPaketnummer.AllowDBNull = false;
            dcPaketnummer.DefaultValue = "";
            dcTransportversicherung = dt.Columns.Add("aTransportversicherung", typeof(string));
            dcTransportversicherung.AllowDBNull = false;
            dcTransportversicherung.DefaultValue = "";

            dcBelegNr2 = dt.Columns.Add("BelegNr2", typeof(string));
            dcBelegNr2.AllowDBNull = false;
            dcBelegNr2.DefaultValue = "";
            // dateVersionVon is nullable and has no default, so it stays DBNull unless a version
            // date is written.
            dc_baDateVersionVon = dt.Columns.Add("dateVersionVon", typeof(DateTime));
            dc_baVersion = dt.Columns.Add("aVersion", typeof(string));
            dc_baVersion.AllowDBNull = false;
            dc_baVersion.DefaultValue = "";
            // Version is an integer that defaults to 0; it is separate from the text column
            // aVersion just above.
            dcVersion = dt.Columns.Add("Version", typeof(int));
            dcVersion.AllowDBNull = false;
            dcVersion.DefaultValue = 0;
            // The position tax key defaults to "", so a row with no tax key stays valid.
            dcPosSteuerSchluessel = dt.Columns.Add("aPosSteuerSchluessel", typeof(string));
            dcPosSteuerSchluessel.AllowDBNull = false;
            dcPosSteuerSchluessel.DefaultValue = "";

            //Sub-Report Stückliste
            sdt = new System.Data.DataTable("SerialSubReport");
            // No column of SerialSubReport restricts nulls or sets a default, so any value left
            // unset is DBNull; fpMenge here is decimal, unlike the text quantity of the main
            // table.
            dcSPos = sdt.Columns.Add("pos", typeof(int));
            dcSCharge= sdt.Columns.Add("aCharge", typeof(string));
            dcSZeichnungsnummer = sdt.Columns.Add("aZeichnungsnummer", typeof(string));
            dcSSerienNummern = sdt.Columns.Add("aSeriennummern", typeof(string));
            dcSMenge = sdt.Columns.Add("fpMenge", typeof(decimal));
            dcSEinheit = sdt.Columns.Add("aEinheit", typeof(string));
            dcSVersion = sdt.Columns.Add("aVersion", typeof(string));
            dcSModus = sdt.Columns.Add("Modus", typeof(int));
            dcSSeriennummer4BC= sdt.Columns.Add("aSerien4BC", typeof(string));
            dcSChargennummer4BC = sdt.Columns.Add("aChargen4BC", typeof(string));
            dcSZeichnungsnummer4BC= sdt.Columns.Add("aZeichnungsnummer4BC", typeof(string));
            dcSSeriennummerGrafikpfad= sdt.Columns.Add("aSerienGrafikpfad", typeof(string));
            dcSChargennummerGrafikpfad = sdt.Columns.Add("aChargenGrafikpfad", typeof(string));
            dcSZeichnungsnummerGrafikpfad = sdt.Columns.Add("aZeichnungsnummerGrafikpfad", typeof(string));
            // The MHD date is stored as text, as in the main table.
            dcSMHD = sdt.Columns.Add("dateSMHD", typeof(string));
            //Sub-Report Beiblatt
            bdt = new System.Data.DataTable("Beiblatt");
            // In Beiblatt only PosID is numeric; every other column, the date included, is a
            // string.
            dcbPosID = bdt.Columns.Add("PosID", typeof(int));
            dcbPosNummer = bdt.Columns.Add("PositionNummer", typeof(string));
            dcbKundenArtikelNummer = bdt.Columns.Add("KundenArtikelNummer", typeof(string));
            dcbSerienNummer = bdt.Columns.Add("SerienNummern", typeof(string));
            dcbSerienNummerStückliste = bdt.Columns.Add("StuecklistenSerienNummer", typeof(string));
            dcbSerienNummerGrafikpfad = bdt.Columns.Add("SerienGrafikpfad", typeof(string));
            dcbSerienNummerStücklisteGrafikpfad = bdt.Columns.Add("aStuecklistenSerienNummer_Grafikpfad", typeof(string));
            dcbMHD = bdt.Columns.Add("datecbMHD", typeof(string));
            // The three sub-report tables join the DataSet in this order: SerialSubReport, then
            // LieferdatenGAEBReport, then Beiblatt; code that reaches them by index in ds.Tables
            // depends on this sequence.
            ds.Tables.Add(sdt);
            //Sub-Report Lieferdaten für GAEB
            ldt = new System.Data.DataTable("LieferdatenGAEBReport");
            // The service and delivery dates in this table are strings too, while the quantity is
            // decimal.
            dcLGAEBPos = ldt.Columns.Add("pos", typeof(int));
            dcLGAEBMenge = ldt.Columns.Add("fpMenge", typeof(decimal));
            dcLGAEBQuellzeile = ldt.Columns.Add("aQuellzeile", typeof(string));
            dcLGAEBLeistungsdatum = ldt.Columns.Add("dateLeistungsdatum", typeof(string));
            dcLGAEBLieferdatum = ldt.Columns.Add("dateLieferdatum", typeof(string));
            ds.Tables.Add(ldt);
            ds.Tables.Add(bdt);
        }
        /// <summary>
        /// Returns true when the position's confirmed due date should be printed. A position with
        /// no confirmed date of its own never qualifies; otherwise it prints when the document has
        /// no confirmed date or when the caller reports that positions differ in their confirmed
        /// dates.
        /// </summary>
        private bool DruckeBestätigtenLiefertermin(IBeleg Beleg, IArtikelPosition Apos, bool positionenUntereinanderAbweichendeBestLiefertermine)
        {
            // Example: the position and the document both carry a confirmed date and the flag is
            // false, so the result is false and the document-level date covers it; with the flag
            // true the result is true; with the position date null the result is false whatever
            // the other two are.
            return Apos.FälligkeitsDatumBestätigt != null && (Beleg.FälligkeitsDatumBestätigt == null || positionenUntereinanderAbweichendeBestLiefertermine);
        }
    }
}
