/*
 * Builds the data tables that a document printout binds to. DataSetAusPositionenErstellen takes
 * clones of the document's positions and puts them in print order. Depending on the settings, that
 * order comes from sorting, from the cumulated list, or, for tender invoices, from merging
 * follow-up positions per order position. It then walks the positions once and writes one row per
 * position into dt, plus side rows into ldt, sdt and bdt. Much of its state lives in class fields:
 * the column objects, belegDruckeinstellungen, beleg, dictStSchl, the recipient language, and
 * fields it writes such as referenznummer, firstBelegNr2, vorgängerbelegIDs and
 * druckProjektElementsInBelegKopf. Fälligkeitsdatum2Label, FindeOptionaleBelegbezeichnung and
 * GetBelegBezeichnung supply the label and title texts used in the rows.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal;
using Daten.Wawi.Belege.Base;
using FiBuModul.Steuerschlüssel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Serials;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.ZephirEinrichtung;
using Fenvito.Dal.Schema;
using CallaTia;

namespace WaWi.Belege.Base
{
    public partial class Belegdruck
    {
        /// <summary>
        /// Fills dt with one print row per position of Aktbeleg, plus side rows in ldt, sdt and bdt
        /// for tender history, serial, batch and drawing numbers and barcodes. Rows are only
        /// appended, so dt must be set up and emptied by the caller. The finally block restores
        /// Menge on cloned follow-up positions that the tender merge changed.
        /// </summary>
        private void DataSetAusPositionenErstellen(User User, IBeleg Aktbeleg, bool Umrechnen, bool AbweichendeLieferfrist, bool AbweichenderBestTermin, bool Positionsrabatt, bool LagerDruck, string Anfangsposition = "", bool GaebModus = false)
        {
            // Util.SplitUInt64 fills this by reference with the second part of a packed key. It is
            // then passed as the second argument of Get_FA_Bemerkung. Its value only matters right
            // after that split call.
            int lowID = 0;
            // druckBeleg is the parameter. Several later checks read the class field beleg
            // instead, for example the partner's tax mode, the text positions moved to the top and
            // end, the barcodes and the reference numbers. Both references are therefore in play
            // throughout the loop.
            var druckBeleg = Aktbeleg;
            // Stays null until the try block assigns it. The finally block checks for null, so if
            // the method fails before that point the quantity restore is skipped.
            List<IPosition> positionen = null;
            // Computed once from the printed document's type. It only gates the extra columns that
            // convert a sales-unit quantity and price into the purchase unit.
            var IstEinkaufbeleg = BelegTypen.IstEinkaufbeleg(druckBeleg.BelegTyp);
            // With the Liefertermine_in_KW setting, GetDatumsString receives true and shows
            // position dates as calendar weeks. Offers and inquiries pass false in several places,
            // so they always print plain dates.
            var positionsdatumInKalenderwochenAnzeigen = (belegDruckeinstellungen & BelegDruckeinstellungen.Liefertermine_in_KW) != 0;

            // Index into the letter sequence for the next tax key that is not yet in dictStSchl.
            // It starts at zero on every call.
            int label_idx = 0;
            // Holds one merged position per group. The key is the order position ID for follow-up
            // positions and the position's own ID for base positions. SortedDictionary keeps the
            // keys in ascending order. The finally block only restores quantities when this
            // dictionary is non-empty.
            SortedDictionary<int, IArtikelPosition> GaebPositionMergenDict = new SortedDictionary<int, IArtikelPosition>();

            // Gives each tax key a one-letter label in order of first use. Only six letters exist,
            // so a seventh distinct tax key makes the indexer throw. Keys already in dictStSchl
            // keep their label.
            foreach (var p in druckBeleg.ArtikelPositionen)
                if (!dictStSchl.ContainsKey(p.Steuerschlüssel.ID))
                    dictStSchl.Add(p.Steuerschlüssel.ID, "ABCDEF"[label_idx++].ToString());

            // This try exists for its finally block. Its catch only rethrows, so any exception
            // still reaches the caller after the quantities are restored.
            try
            {
                // Optional lead-in row that carries only Anfangsposition as second description and
                // sits ahead of every real position.
                if (!string.IsNullOrEmpty(Anfangsposition))
                {
                    var x = dt.NewRow();
                    // Every non-nullable column gets a neutral value first (empty text, false,
                    // zero), because DataRowCollection.Add rejects a row with DBNull in a column
                    // that does not allow it.
                    foreach (DataColumn c in dt.Columns)
                    {
                        if (c.AllowDBNull == false)
                        {
                            if (c.DataType == typeof(string))
                                x[c] = "";
                            else if (c.DataType == typeof(bool))
                                x[c] = false;
                            else
                                x[c] = 0;
                        }
                    }
                    // Only the second description carries the text, so the report shows it without
                    // an article description. dcBez1 keeps whatever the default loop gave it.
                    x[dcBez2] = Anfangsposition;
                    // Position number and both position IDs are zero because the row belongs to no
                    // real position. dcBelegID still ties the row to the printed document.
                    x[dcPos] = 0;
                    x[dcPosID] = 0;
                    x[dcBestellungPosID] = 0;
                    x[dcBelegID] = druckBeleg.ID;
                    x[dcXTeilsumme] = 0;
                    x[dcFälligkeitsdatum] = "";
                    x[dcFälligkeitsdatum2] = "";
                    x[dcMHD] = "";
                    x[dcFormatPositionsTyp] = "";
                    // These two set true explicitly, overriding the false that the loop above gave
                    // every non-nullable bool column.
                    x[dcZuammenhalten] = true;
                    x[dcSkonto] = true;
                    x[dcProformabezug] = "";
                    // The row goes into dt before the positions are even prepared, so it is the
                    // first row this call adds.
                    dt.Rows.Add(x);
                }

                //Wenn Beleg kummuliert und flag gesetzt, dann kummuliere Positionen in Ausgabe.
                if (druckBeleg.PositionenKumuliert.Count > 0 && beleg.BelegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.GAEB_Kumuliert))
                {
                    // In cumulated tender printing the cumulated positions replace the normal ones
                    // and are numbered again by index only. This happens in place of sorting, so
                    // their order is kept as it comes.
                    positionen = druckBeleg.PositionenKumuliert.ToCloneArray().ToList();

                    // NurIndex numbering derives BelegPosition from the list index, using the
                    // document's step width. The cumulated list therefore gets fresh consecutive
                    // numbers in the order it arrives.
                    Belege.PositionenNeuNummerieren(positionen, druckBeleg.PositionsnummernSchrittweite, PosNummerierungsOptionen.NurIndex);
                }
                else
                {
                    // Works on clones so that reordering and quantity merging below do not touch
                    // the positions of the live document.
                    positionen = new List<IPosition>(druckBeleg.Positionen.ToCloneArray());

                    // IPositionsSorter.Compare decides the print order. List.Sort is not a stable
                    // sort, so positions that compare equal may change their relative order.
                    positionen.Sort(IPositionsSorter.Compare);
                }
                // Copy of the order before the text positions are moved, so a failure in the
                // moving can fall back to the sorted list.
                var NichtAngepassterPositionen = new List<IPosition>(positionen);

                // The inner try covers only the moving of the two special texts. Its catch falls
                // back to the copy made just before.
                try
                {
                    // Both lookups use beleg.Positionen, not druckBeleg. The Remove calls below
                    // compare against positionen, so they only take effect when the found object
                    // is also an item of that list.
                    IPosition vorabInformation
                    = beleg.Positionen.ToCloneArray().ToList().Where(p => (p is ITextPosition) && ((p as ITextPosition).FormatPositionsTyp == FormatPositionsTyp.Vorabinformation)).FirstOrDefault();

                    IPosition schlussbemerkung
                        = beleg.Positionen.ToCloneArray().ToList().Where(p => (p is ITextPosition) && ((p as ITextPosition).FormatPositionsTyp == FormatPositionsTyp.Schlussbemerkung)).FirstOrDefault();

                    // The preliminary information text always goes to the top.
                    if (vorabInformation != null)
                    {
                        // After Remove, Insert at index 0 places the preliminary information ahead
                        // of every position. The lead-in row still comes first in dt because it
                        // was added earlier.
                        positionen.Remove(vorabInformation);
                        positionen.Insert(0, vorabInformation);
                    }

                    // The closing remark always goes to the end.
                    if (schlussbemerkung != null)
                    {
                        // Removed and appended, so the closing remark ends up behind every article
                        // and text, including texts sorted after it.
                        positionen.Remove(schlussbemerkung);
                        positionen.Add(schlussbemerkung);
                    }

                    // Renumbering only when something moved keeps the numbers from the sort
                    // untouched otherwise.
                    if (vorabInformation != null || schlussbemerkung != null)
                        Belege.PositionenNeuNummerieren(positionen, druckBeleg.PositionsnummernSchrittweite, PosNummerierungsOptionen.NurIndex);
                }
                catch
                {
                    // Any error while moving these texts is swallowed, and the print goes on in
                    // plain sorted order.
                    positionen = NichtAngepassterPositionen;
                }

                // The one connection used for all ad-hoc queries in the loop: country and region
                // names, delivered quantities, source document headers, prepayment invoices and
                // history type keys.
                var cn = DbConnection.Current;

                // Key built from the printed document's ID and an article's technology ID. The row
                // loop rebuilds exactly this key with druckBeleg.ID to fetch the remark, so both
                // places have to pack the same pair.
                ulong joinTA_Technr;
                // Stays null unless FA_Bemerkung is set. The lookup in the row loop is guarded by
                // the same flag on druckBeleg.BelegDruckeinstellungen, so it never touches a null
                // dictionary.
                Dictionary<ulong, string> dictTA_Bemerkung = null;

                // Collects production order remarks per article technology. The key packs document
                // ID and technology ID into one 64-bit value with Util.JoinUInt64.
                if (druckBeleg.BelegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.FA_Bemerkung))
                {
                    // Candidate keys for one position. The list is cleared for each article and
                    // refilled, and TryAdd keeps a key from appearing twice.
                    var listJoinExTeileTech = new ZList<ulong>();
                    // Lives across all positions of this print, so each packed key is queried at
                    // most once even when many articles share a main document or wage slip.
                    var dictAuftragsBeleg = new Dictionary<ulong, ZephirDataTable>();
                    dictTA_Bemerkung = new Dictionary<ulong, string>();
                    foreach (IArtikelPosition pos in druckBeleg.ArtikelPositionen)
                    {
                        // Positions without a base article, or with technology ID zero, take part
                        // in no remark lookup.
                        if (pos.BasisArtikel != null && pos.Artikel.TechnologieID != 0)
                        {
                            listJoinExTeileTech.Clear();
                            IArtikelPosition fPos = pos;
                            // Orders, call-off contracts and calculation documents use their own
                            // ID. Other types look up the matching main documents and every wage
                            // slip on the chain of predecessor positions.
                            if (druckBeleg.BelegTyp == BelegTyp.Auftrag ||
                                druckBeleg.BelegTyp == BelegTyp.Abrufvertrag ||
                                druckBeleg.BelegTyp == BelegTyp.Berechnungsbeleg)
                            {
                                // For these three types the printed document itself is the only
                                // source of remarks.
                                listJoinExTeileTech.TryAdd(Util.JoinUInt64(druckBeleg.ID, pos.Artikel.TechnologieID));
                            }
                            else
                            {
                                // HauptBelege is read from the position's own document, which may
                                // differ from druckBeleg when follow-up positions are printed.
                                foreach (IBeleg hauptBeleg in pos.Beleg.HauptBelege.Belege)
                                {
                                    if (hauptBeleg.BelegTyp == BelegTyp.Auftrag || hauptBeleg.BelegTyp == BelegTyp.Abrufvertrag || hauptBeleg.BelegTyp == BelegTyp.Berechnungsbeleg)
                                        listJoinExTeileTech.TryAdd(Util.JoinUInt64(hauptBeleg.ID, pos.Artikel.TechnologieID));
                                }

                                fPos = pos;
                                IBeleg fBeleg = fPos.Beleg;
                                // Walks the predecessor chain back to the first position. Only
                                // wage slips on the way add a key.
                                while (true)
                                {
                                    if (fBeleg.BelegTyp == BelegTyp.Lohnschein)
                                        listJoinExTeileTech.TryAdd(Util.JoinUInt64(fBeleg.ID, pos.Artikel.TechnologieID));
                                    if (fPos.VorgängerPosition == null)
                                        break;
                                    fPos = fPos.VorgängerPosition;
                                    fBeleg = fPos.Beleg;
                                }
                            }
                            // The dictionary key always uses the printed document's ID, even
                            // though the remarks may come from main documents or wage slips. All
                            // found remarks are collected under the printed document.
                            joinTA_Technr = Util.JoinUInt64(druckBeleg.ID, pos.Artikel.TechnologieID);
                            // A technology is resolved once per printed document, even when
                            // several positions share it.
                            if (!dictTA_Bemerkung.ContainsKey(joinTA_Technr))
                            {
                                // Stays null until the first usable remark, which is taken as it
                                // is. Later remarks are appended after an RTF line break.
                                string rtf = null;
                                // The order of the keys sets the order of the joined remarks: the
                                // printed or main documents first, then wage slips from the
                                // position back to the start of the chain.
                                foreach (ulong join in listJoinExTeileTech)
                                {
                                    ZephirDataTable bemerkungen;
                                    // Query results are cached per key. An empty result is stored
                                    // as null so it is neither queried again nor read.
                                    if (!dictAuftragsBeleg.TryGetValue(join, out bemerkungen))
                                    {
                                        // Unpacks the key into the document ID (returned) and the
                                        // technology ID (in lowID).
                                        bemerkungen = Get_FA_Bemerkung(Util.SplitUInt64(join, ref lowID), lowID);
                                        dictAuftragsBeleg.Add(join, bemerkungen.RowCount == 0 ? null : bemerkungen);
                                    }

                                    if (bemerkungen != null)
                                    {
                                        // First() rewinds the cursor. A cached table is read again
                                        // from its first row whenever another technology or
                                        // position reuses the same key.
                                        bemerkungen.First();
                                        while (!bemerkungen.EOF)
                                        {
                                            // Column zero of each remark row is the RTF text.
                                            string tmpRTF = bemerkungen.GetString(0);
                                            // Remarks whose text is blank once the RTF is removed
                                            // are skipped, so no empty paragraphs are joined in.
                                            if (!string.IsNullOrWhiteSpace(tmpRTF) && RichTextConverter.ConvertRtfToText(tmpRTF).Trim() != string.Empty)
                                            {
                                                // Joins with the RTF line break between entries. If
                                                // the result ends in "\par\r\n}\r\n", four
                                                // characters from nine before the end are cut, which
                                                // removes the trailing "\par" and keeps the closing
                                                // brace.
                                                rtf = rtf != null ? RichTextConverter.ConcatRtf(RichTextConverter.ConcatRtf(rtf, rtfUmbruch, null, null), tmpRTF, null, null) : tmpRTF;
                                                if (rtf.EndsWith("\\par\r\n}\r\n"))
                                                    rtf = rtf.Remove(rtf.Length - 9, 4);
                                            }

                                            // Advances to the next remark row. The loop ends when
                                            // the cursor reports EOF.
                                            bemerkungen.Next();
                                        }
                                    }
                                }

                                // Technologies with no usable remark get no entry. The later
                                // TryGetValue then leaves the row field empty.
                                if (rtf != null)
                                    dictTA_Bemerkung.Add(joinTA_Technr, rtf);
                            }
                        }
                    }
                }

                // ID of the source document of the last printed source line. Resetting it to zero
                // makes the next position print its source line again.
                int lastLS = 0;
                // Order document ID of the last printed prepayment note. It plays the same role
                // for dcProformabezug as lastLS does for source lines.
                int lastRef = 0;
                // Last printed object name. An article whose object name is unchanged prints none.
                string lastAa = string.Empty;
                // Last printed project name as plain text. It is compared against the RTF-stripped
                // language text or against the project's plain name.
                string lastAk = string.Empty;
                // Last printed customer reference line. Null forces the next position with a
                // reference to print it.
                string lastSl = null;
                // Cache of source document headers by document ID. Prepayment lookups also store
                // the order's header here.
                Dictionary<int, DruckBelegInfo> lieferscheine = new Dictionary<int, DruckBelegInfo>();
                // Cache of prepayment invoice information for the prepayment notes.
                Dictionary<int, DruckBelegInfo> proformaRechnungen = new Dictionary<int, DruckBelegInfo>();
                // Delivery address of the previous article. Null before the first article, so the
                // first article always enters both address blocks.
                Lieferanschrift letzteLieferanschrift = null;
                // Named breitesGebinde, but it holds the OhnePreise flag. When it is set, the
                // price block further down is skipped. Warehouse printing also sets it to true
                // inside the loop, so from that position on every later position loses its prices
                // too.
                var breitesGebinde = ((int)belegDruckeinstellungen & (int)BelegDruckeinstellungen.OhnePreise) != 0;
                // BelegNr2 setting. When set, each article looks up the reference number of its
                // main document.
                var referennummerdrucke = (belegDruckeinstellungen & BelegDruckeinstellungen.BelegNr2) != 0;
                // Written into each row. When set, the discount column reads zero, and tender
                // history rows take the net price after discount.
                var rabattierte_preise = belegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.Rabattierte_Preise);
                // False unless the check below finds a zero-rate tax key for a partner in the
                // P13bUStG mode.
                var reverseCharge = false;

                // Reverse charge is marked on the print when the partner uses the P13bUStG tax
                // mode and at least one tax key of the document has a rate of zero.
                if (beleg.Geschäftspartner.MwStBerechungsart == MwStBerechungsart.P13bUStG)
                {
                    foreach (Steuerschlüssel s in beleg.Steuerschlüssel)
                    {
                        if (s != null && s.Steuersatz == 0)
                        {
                            reverseCharge = true;
                            break;
                        }
                    }
                }

                // Decimal places for unit prices given to BW_zu_GUI. Totals are always shown with
                // two.
                int npreis = beleg.NksPreise;
                // Also advanced for every inserted tender history row. After such rows it no
                // longer counts article positions only.
                int posCounter = -1;
                // Collects order text positions and the merged articles by ID. The new print order
                // for tender invoices is built from it.
                SortedDictionary<int, IPosition> tmpGaebPositionMergenDict = new SortedDictionary<int, IPosition>();

                // Tender invoice layout without cumulation. It merges the follow-up positions of
                // all partial invoices into one position per order position, writes one history
                // row per delivery in ldt, and rebuilds the order of the list.
                if (druckBeleg.BelegTyp == BelegTyp.Ausgangsrechnung || druckBeleg.BelegTyp == BelegTyp.Datevrechnung)
                    if (WindowsControlLibrary.Belege.BelegTypen.IstGAEB_Rechnung(druckBeleg.TypSchlüssel) && druckBeleg.PositionenKumuliert.Count <= 0)
                    {
                        // Runs over the positions in sorted order. Both the history rows in ldt
                        // and the merge order follow this order.
                        foreach (IPosition pos in positionen)
                        {
                            // Only these two concrete types count as articles here. Any other
                            // position falls into the text branch, where only
                            // BestellungTextPosition is kept.
                            bool isArtikelPosition = ((pos is FolgeArtikelPosition) || (pos is BasisArtikelPosition));

                            if (isArtikelPosition)
                            {
                                if ((pos is FolgeArtikelPosition))
                                {
                                    // History row for one follow-up position. Its quantity is
                                    // taken from the order position unless that position's
                                    // document is itself a main document.
                                    var ldr = ldt.NewRow();
                                    // Keyed by the order position ID, so the report can attach
                                    // every delivery of the same order position to the merged
                                    // position.
                                    ldr[dcLGAEBPos] = (pos as FolgeArtikelPosition).BestellungsPositionID;
                                    ldr[dcLGAEBMenge] = ((pos as FolgeArtikelPosition).BestellungsPosition != null && !BelegTypen.IstHauptbeleg((pos as FolgeArtikelPosition).BestellungsPosition.Beleg.BelegTyp)) ? (pos as FolgeArtikelPosition).BestellungsPosition.Menge : (pos as FolgeArtikelPosition).Menge;

                                    // The service date is only written when the filter returns
                                    // one. Otherwise dcLGAEBLeistungsdatum stays empty.
                                    ZephirDate leistungsdatum = Artikel_aus_DB.LeistungsdatumNachPositionFiltern((IArtikelPosition)pos);

                                    string erg = string.Empty;
                                    if (leistungsdatum != null)
                                    {
                                        erg = GetDatumsString(leistungsdatum.Datum, positionsdatumInKalenderwochenAnzeigen);
                                        ldr[dcLGAEBLeistungsdatum] = LieferfristLabel(druckBeleg.BelegTyp, (IArtikelPosition)pos) + erg;
                                    }

                                    // The delivery date is the date of the document that holds the
                                    // follow-up position, with the label from
                                    // Fälligkeitsdatum2Label.
                                    erg = GetDatumsString((pos as IArtikelPosition).Beleg.BelegDatum.Datum, positionsdatumInKalenderwochenAnzeigen);
                                    ldr[dcLGAEBLieferdatum] = Fälligkeitsdatum2Label(druckBeleg.BelegTyp, (IArtikelPosition)pos) + erg;

                                    // Source position for the "Laut ... Nummer ... vom ..." line.
                                    // It stays null when the position has no predecessor.
                                    IArtikelPosition qpos = null;

                                    // The source reference skips an invoice predecessor and uses
                                    // the one before it. If the direct predecessor is not an
                                    // invoice it is used as is.
                                    if ((pos as IArtikelPosition).VorgängerPosition != null && !BelegTypen.IstRechnungsbeleg((pos as IArtikelPosition).VorgängerPosition.Beleg.BelegTyp))
                                    {
                                        qpos = (pos as IArtikelPosition).VorgängerPosition;
                                    }
                                    else if ((pos as IArtikelPosition).VorgängerPosition != null && (pos as IArtikelPosition).VorgängerPosition.VorgängerPosition != null)
                                    {
                                        qpos = (pos as IArtikelPosition).VorgängerPosition.VorgängerPosition;
                                    }

                                    if (qpos != null)
                                    {
                                        // QuellzeileLT switches the date in the source line to the
                                        // source document's due date, but only on outgoing
                                        // invoices.
                                        bool druckeLieferterminQuellzeile = (pos.ArtikelDruckAnsicht & ArtikelDruckAnsicht.QuellzeileLT) != 0;

                                        // The invoice check reads the field beleg, not druckBeleg.
                                        // The document title comes from
                                        // FindeOptionaleBelegbezeichnung, which reloads the print
                                        // parameters for the source type.
                                        if (!BelegTypen.IstStornobeleg(qpos.Beleg.BelegTyp))
                                            ldr[dcLGAEBQuellzeile] = "Laut {0} Nummer {1} vom {2}".Translate(FindeOptionaleBelegbezeichnung(qpos.Beleg.BelegTyp, true), qpos.Beleg.BelegNummer, (beleg.BelegTyp == BelegTyp.Ausgangsrechnung && druckeLieferterminQuellzeile ? qpos.Beleg.FälligkeitsDatum : qpos.Beleg.BelegDatum).Datum.ToShortDateString());
                                    }
                                    else
                                    {
                                        // An empty string rather than DBNull, so the sort and
                                        // merge of history rows below compare text.
                                        ldr[dcLGAEBQuellzeile] = "";
                                    }

                                    // History rows whose source is a cancellation are left out, so
                                    // cancelled deliveries do not appear in ldt.
                                    if (qpos == null || !BelegTypen.IstStornobeleg(qpos.Beleg.BelegTyp))
                                        ldt.Rows.Add(ldr);
                                }
                                else
                                {
                                    // Rows are gathered first so that entries with equal source
                                    // lines can be merged before they reach ldt.
                                    List<DataRow> bpRows = new System.Collections.Generic.List<DataRow>();
                                    // A base position carries its cumulated follow-ups, and each
                                    // one gets its own history row.
                                    foreach (FolgeArtikelPosition fPos in (pos as BasisArtikelPosition).KumulierungFolgepos)
                                    {
                                        var bpr = ldt.NewRow();
                                        bpr[dcLGAEBPos] = fPos.BestellungsPositionID;
                                        // The order position's quantity when there is one,
                                        // otherwise the follow-up's own quantity.
                                        bpr[dcLGAEBMenge] = fPos.BestellungsPosition != null ? fPos.BestellungsPosition.Menge : fPos.Menge;
                                        // The service date is taken from the base position pos,
                                        // not from fPos. All history rows of one base position
                                        // therefore share the same service date, while the label
                                        // is chosen per follow-up.
                                        ZephirDate leistungsdatum = Artikel_aus_DB.LeistungsdatumNachPositionFiltern((IArtikelPosition)pos);
                                        string erg = string.Empty;
                                        if (leistungsdatum != null)
                                        {
                                            erg = GetDatumsString(leistungsdatum.Datum, positionsdatumInKalenderwochenAnzeigen);
                                            bpr[dcLGAEBLeistungsdatum] = LieferfristLabel(druckBeleg.BelegTyp, fPos) + erg;
                                        }

                                        // The delivery date comes from the document of the
                                        // cumulated follow-up, so each row shows its own delivery.
                                        erg = GetDatumsString(fPos.Beleg.BelegDatum.Datum, positionsdatumInKalenderwochenAnzeigen);
                                        bpr[dcLGAEBLieferdatum] = Fälligkeitsdatum2Label(druckBeleg.BelegTyp, fPos) + erg;

                                        IArtikelPosition qpos = null;
                                        if (fPos.VorgängerPosition != null && !BelegTypen.IstRechnungsbeleg(fPos.VorgängerPosition.Beleg.BelegTyp))
                                        {
                                            qpos = fPos.VorgängerPosition;
                                        }
                                        else if (fPos.VorgängerPosition != null && fPos.VorgängerPosition.VorgängerPosition != null)
                                        {
                                            qpos = fPos.VorgängerPosition.VorgängerPosition;
                                        }

                                        if (qpos != null)
                                        {
                                            bool druckeLieferterminQuellzeile = (fPos.ArtikelDruckAnsicht & ArtikelDruckAnsicht.QuellzeileLT) != 0;

                                            if (!BelegTypen.IstStornobeleg(qpos.Beleg.BelegTyp))
                                                bpr[dcLGAEBQuellzeile] = "Laut {0} Nummer {1} vom {2}".Translate(FindeOptionaleBelegbezeichnung(BelegTypen.IstRechnungsbeleg(qpos.Beleg.BelegTyp) ? BelegTyp.Auftrag : qpos.Beleg.BelegTyp, true), qpos.Beleg.BelegNummer, (beleg.BelegTyp == BelegTyp.Ausgangsrechnung && druckeLieferterminQuellzeile ? qpos.Beleg.FälligkeitsDatum : qpos.Beleg.BelegDatum).Datum.ToShortDateString());
                                        }
                                        else
                                        {
                                            bpr[dcLGAEBQuellzeile] = "";
                                        }
                                        if (qpos == null || !BelegTypen.IstStornobeleg(qpos.Beleg.BelegTyp))
                                            bpRows.Add(bpr);
                                    }

                                    // Sorting by source line puts equal references next to each
                                    // other, so the merge loop below only has to compare
                                    // neighbours. For example, two rows with the same reference
                                    // and 3 and 2 pieces become one row with 5.
                                    bpRows = bpRows.OrderBy(row => row[dcLGAEBQuellzeile]).ToList();

                                    // The bound is evaluated on every pass, so it shrinks as
                                    // merged rows are removed.
                                    for (var i = 0; i < bpRows.Count - 1; ++i)
                                        if (bpRows[i][dcLGAEBQuellzeile].ToString() == bpRows[i + 1][dcLGAEBQuellzeile].ToString())
                                        {
                                            // Both cells are unboxed as decimal, so dcLGAEBMenge
                                            // must hold decimal values for every row.
                                            bpRows[i][dcLGAEBMenge] = (decimal)bpRows[i][dcLGAEBMenge] + (decimal)bpRows[i + 1][dcLGAEBMenge];
                                            bpRows.RemoveAt(i + 1);
                                            // Stepping back checks the merged row again against
                                            // the next neighbour, so runs of three or more equal
                                            // references collapse into one row.
                                            i--;
                                        }

                                    // The merged rows of a base position reach ldt in source-line
                                    // order, after the rows of all earlier positions.
                                    foreach (DataRow bpRow in bpRows)
                                        ldt.Rows.Add(bpRow);
                                }

                                // The working copy for the merge. The clone in positionen keeps
                                // its quantity, apart from what the finally block later restores.
                                IArtikelPosition p;

                                if (pos is FolgeArtikelPosition)
                                {
                                    // A fresh copy per position. It gets merged quantities and
                                    // numbering from the order position without changing the clone
                                    // in positionen.
                                    p = new FolgeArtikelPosition((FolgeArtikelPosition)pos);
                                }
                                else if (pos is BasisArtikelPosition)
                                {
                                    // The copy keeps the base position's quantity and the
                                    // document's price basis for transfer.
                                    p = new BasisArtikelPosition(pos.Beleg, pos as BasisArtikelPosition, (pos as BasisArtikelPosition).Menge, pos.Beleg.PreisbasisÜberführung, true);
                                }
                                else
                                    p = null;

                                // If pos is neither a follow-up nor a base position, p is null
                                // here and this line throws. The isArtikelPosition check above is
                                // what keeps that from happening.
                                p.ArtikelDruckAnsicht = pos.ArtikelDruckAnsicht;

                                // Follow-up positions are grouped by their order position, base
                                // positions by their own ID.
                                var GaebPosID = p is FolgeArtikelPosition ? p.BestellungsPositionID : pos.ID;

                                // The first position of a group becomes the merged position. Later
                                // ones only add their quantity or replace it.
                                if (!GaebPositionMergenDict.ContainsKey(GaebPosID))
                                {
                                    // neue Position
                                    p.BelegPosition = p.BestellungsPosition.BelegPosition;
                                    // A new merged position takes its number and display number
                                    // from the order position, so the print follows the tender
                                    // numbering.
                                    p.BelegPositionsNummer = p.BestellungsPosition.BelegPositionsNummer;
                                    // The alternative number also comes from the order position.
                                    // Under manual numbering the tender numbering shows as entered
                                    // there.
                                    p.BelegPositionsNummerAlternativ = p.BestellungsPosition.BelegPositionsNummerAlternativ;

                                    // The copy p, not the clone pos, is stored, so the quantity
                                    // changes below never touch the clones in positionen.
                                    GaebPositionMergenDict.Add(GaebPosID, p);
                                    // Whatever the merged position holds is saved as OriginalMenge
                                    // before Menge changes, for the restore in the finally block.
                                    GaebPositionMergenDict[GaebPosID].OriginalMenge = GaebPositionMergenDict[GaebPosID].Menge;
                                }
                                else
                                {
                                    // vorhandene Position

                                    GaebPositionMergenDict[GaebPosID].OriginalMenge = GaebPositionMergenDict[GaebPosID].Menge;

                                    // Each predecessor is kept only once. These IDs later serve as
                                    // the chain filter for the history query.
                                    if (!GaebPositionMergenDict[GaebPosID].VorgängerpositionenIDs.Contains(p.VorgängerPositionID))
                                        GaebPositionMergenDict[GaebPosID].VorgängerpositionenIDs.Add(p.VorgängerPositionID);

                                    // A follow-up adds its own quantity, a base position the
                                    // quantity of its predecessor.
                                    var posMenge = (p is FolgeArtikelPosition) ? p.Menge : (p as BasisArtikelPosition).VorgängerPosition.Menge;

                                    //Storno in Rechnungsdruck muss als neue Teilsumme angezeigt werden.
                                    if (!WindowsControlLibrary.Belege.BelegTypen.IstStornobeleg(p.Beleg.BelegTyp) && WindowsControlLibrary.Belege.BelegTypen.IstStornobeleg(GaebPositionMergenDict[GaebPosID].VorgängerPosition.Beleg.BelegTyp))
                                    {
                                        // The held position was built from a cancellation, and the
                                        // current one is not. The current position takes over the
                                        // group and its quantity restarts. For example, a group
                                        // holding 5 from a cancellation followed by a normal
                                        // position of 3 then shows 3.
                                        GaebPositionMergenDict[GaebPosID] = p;
                                        p.BelegPosition = p.BestellungsPosition.BelegPosition;
                                        p.BelegPositionsNummer = p.BestellungsPosition.BelegPositionsNummer;
                                        p.BelegPositionsNummerAlternativ = p.BestellungsPosition.BelegPositionsNummerAlternativ;
                                        // The new holder gets only the current quantity.
                                        // Quantities gathered before the cancellation are not
                                        // carried over.
                                        GaebPositionMergenDict[GaebPosID].Menge = posMenge;
                                    }
                                    else
                                        GaebPositionMergenDict[GaebPosID].Menge += posMenge;
                                }
                            }
                            else
                            {
                                // Only order text positions take part in the tender layout. Other
                                // text positions drop out of the list here.
                                var ftp = (pos as BestellungTextPosition);

                                // Only BestellungTextPosition survives the cast. The ContainsKey
                                // check keeps a text from being added twice.
                                if (ftp != null)
                                {
                                    if (!tmpGaebPositionMergenDict.ContainsKey(ftp.ID))
                                        tmpGaebPositionMergenDict.Add(ftp.ID, ftp);
                                }
                            }
                        }

                        // Merged article positions go into the same ID-keyed dictionary as the
                        // texts. Add throws if a text and an article share an ID.
                        foreach (var p in GaebPositionMergenDict.Values)
                            tmpGaebPositionMergenDict.Add(p.ID, p);

                        // Natural sort of the displayed position numbers. Digit runs compare as
                        // numbers, other parts by ordinal order. For example, "1.10" comes after
                        // "1.9", and "2" before "10".
                        List<IPosition> tmp = tmpGaebPositionMergenDict.Values.OfType<IArtikelPosition>().OrderBy(v => v.BelegPositionsNummerAngezeigt, Comparer<string>.Create((x, y) =>
                        {
                            try
                            {
                                // With a capture group, Regex.Split keeps the digit runs as
                                // separate parts. For example, "1.10" splits into "", "1", ".",
                                // "10", "".
                                var sx = Regex.Split(x, @"(\d+)");
                                var sy = Regex.Split(y, @"(\d+)");

                                // Parts are compared pairwise up to the shorter list. The first
                                // difference decides the order.
                                for (int j = 0; j < Math.Min(sx.Length, sy.Length); j++)
                                {
                                    int ix, iy;
                                    // Both parts must parse as int to compare numerically. A digit
                                    // run too long for int fails TryParse and is compared
                                    // ordinally.
                                    if (int.TryParse(sx[j], out ix) && int.TryParse(sy[j], out iy))
                                    {
                                        int c = ix.CompareTo(iy);
                                        if (c != 0) return c;
                                    }
                                    else
                                    {
                                        // Separators and letters compare by character code, so "."
                                        // and "-" order by their ordinal values.
                                        int c = String.Compare(sx[j], sy[j], StringComparison.Ordinal);
                                        if (c != 0) return c;
                                    }
                                }
                                // With equal parts, the number with fewer parts comes first, so
                                // "1" comes before "1.1".
                                return sx.Length.CompareTo(sy.Length);
                            }
                            catch (FormatException)
                            {
                                // Only a FormatException falls back to a plain ordinal comparison
                                // of the whole strings.
                                return String.Compare(x, y, StringComparison.Ordinal);
                            }
                        })).ToList<IPosition>();

                        // Positions under a main tender position move to directly behind that main
                        // position. If the main position is not in the list, they go back to where
                        // they were.
                        foreach (var folgeta in tmpGaebPositionMergenDict.Values.Where(v => v is IArtikelPosition && !string.IsNullOrEmpty((v as IArtikelPosition).GaebHauptPosNr)))
                        {
                            // The old index is taken before removal, so reinserting at curIndex
                            // puts the position back exactly where it was.
                            var curIndex = tmp.IndexOf(folgeta);
                            tmp.Remove(folgeta);

                            // The main position is matched by the ID of GaebHauptPos, not by its
                            // number.
                            var aposy = tmp.FirstOrDefault(p => p.ID == (folgeta as IArtikelPosition).GaebHauptPos.ID) as IArtikelPosition;

                            var aposy_index = aposy != null ? tmp.IndexOf(aposy) : -1;

                            if (aposy_index < 0)
                            {
                                tmp.Insert(curIndex, folgeta);
                            }
                            else
                            {
                                // Each sub position is inserted right behind its main position.
                                // The dictionary yields subs in ascending ID order, so with subs 7
                                // and 9 of one main the result is main, 9, 7.
                                tmp.Insert(aposy_index + 1, folgeta);
                            }
                        }

                        // Ordinary texts go in front of the article that followed them in the
                        // original order. With no such article they go to the end. Texts that
                        // belong to a main tender position go in front of it, and are dropped when
                        // it is not found.
                        foreach (BestellungTextPosition tpos in tmpGaebPositionMergenDict.Values.Where(v => (v as ITextPosition) != null && !(v as ITextPosition).isDruckPrioText()).OrderBy(v => v.BelegPosition))
                        {
                            // The text's index in the sorted list before the merge, used to find
                            // the article that came after it.
                            var tindex = positionen.IndexOf(tpos);

                            // Skip starts at the text itself, which is no article, so this finds
                            // the first article after it. If the text is not in positionen,
                            // IndexOf gives -1 and Skip(-1) starts at the beginning.
                            var nextApos = positionen.Skip(tindex).OfType<IArtikelPosition>().FirstOrDefault();

                            // The merged list holds copies, so the article is matched by ID rather
                            // than by reference.
                            var tmpApos = nextApos != null ? tmp.OfType<IArtikelPosition>().FirstOrDefault(p => p.ID == nextApos.ID) : null;

                            // From here tindex refers to tmp, the list the text is inserted into.
                            if (tmpApos != null)
                                tindex = tmp.ToList().IndexOf(tmp.OfType<IArtikelPosition>().FirstOrDefault(p => p.ID == nextApos.ID));

                            if (string.IsNullOrEmpty(tpos.GaebHauptPosNr))
                                tmp.Insert(tmpApos == null || nextApos == null ? tmp.Count : tindex, tpos);
                            else
                            {
                                // A main position matches by its displayed number or its
                                // alternative number.
                                var tmpHauptApos = tmp.FirstOrDefault(p => p.BelegPositionsNummerAngezeigt == tpos.GaebHauptPosNr || p.BelegPositionsNummerAlternativ == tpos.GaebHauptPosNr) as IArtikelPosition;

                                if (tmpHauptApos != null)
                                {
                                    // Inserted directly in front of the main position, so such a
                                    // text heads its block.
                                    tmp.Insert(tmp.IndexOf(tmpHauptApos), tpos);
                                }
                            }
                        }

                        // Priority texts go to the very front when they are preliminary
                        // information, otherwise to the end, like the handling before.
                        foreach (BestellungTextPosition vorTpos in tmpGaebPositionMergenDict.Values.Where(v => (v as ITextPosition) != null && (v as ITextPosition).isDruckPrioText()))
                        {
                            // Several preliminary information texts each go to index zero, so the
                            // last one processed ends up first.
                            if ((vorTpos as ITextPosition).FormatPositionsTyp == FormatPositionsTyp.Vorabinformation)
                            {
                                tmp.Insert(0, vorTpos);
                            }
                            else
                                tmp.Add(vorTpos);
                        }

                        // Renumbering is needed because dcPos and the position shifting in the
                        // history part rely on index-based BelegPosition.
                        Belege.PositionenNeuNummerieren(tmp, druckBeleg.PositionsnummernSchrittweite, PosNummerierungsOptionen.NurIndex);

                        // From here on positionen holds the merged copies and texts instead of the
                        // sorted clones. The row loop, the position shifting in the history part
                        // and the finally block all work on this list.
                        positionen = tmp;
                    }

                // The cache of source documents always starts empty for this print.
                lieferscheine.Clear();
                // The beneficiary row is placed after the lead-in row and before every position
                // row.
                if (belegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.LeistungsempfängerDrucken))
                {
                    // Extra row that shows the client and beneficiary address ahead of the
                    // positions. It is filled like the lead-in row so the required columns are
                    // met.
                    var leistungsempfaenger = dt.NewRow();

                    foreach (DataColumn c in dt.Columns)
                    {
                        if (c.AllowDBNull == false)
                        {
                            if (c.DataType == typeof(string))
                                leistungsempfaenger[c] = "";
                            else if (c.DataType == typeof(bool))
                                leistungsempfaenger[c] = false;
                            else
                                leistungsempfaenger[c] = 0;
                        }
                    }

                    // Zero position and IDs, as in the lead-in row, because the row belongs to no
                    // position.
                    leistungsempfaenger[dcPos] = 0;
                    leistungsempfaenger[dcBestellungPosID] = 0;
                    leistungsempfaenger[dcPosID] = 0;
                    leistungsempfaenger[dcBelegID] = druckBeleg.ID;
                    leistungsempfaenger[dcXTeilsumme] = 0;
                    leistungsempfaenger[dcFälligkeitsdatum] = "";
                    leistungsempfaenger[dcFälligkeitsdatum2] = "";
                    leistungsempfaenger[dcMHD] = "";
                    leistungsempfaenger[dcFormatPositionsTyp] = "";
                    leistungsempfaenger[dcZuammenhalten] = true;
                    leistungsempfaenger[dcSkonto] = true;
                    leistungsempfaenger[dcProformabezug] = "";
                    // The line break inside the text splits the label over two lines in the
                    // report.
                    leistungsempfaenger[dcAnschriftTyp] = "Auftraggeber /\nLeistungsempfänger:".Translate();
                    // Without a recipient address the address cell stays DBNull and only the label
                    // shows.
                    if (leistungsEmpfänger != null)
                        leistungsempfaenger[dcLieferanschrift] = leistungsEmpfänger;
                    // Added before the positions loop, so it precedes every position row in dt.
                    dt.Rows.Add(leistungsempfaenger);
                }

                // Counts article positions only, so the header delivery address goes on the first
                // article even when text positions come before it.
                int articlePosCounter = 0;
                // One pass per position in print order. Each pass builds one dt row and, for
                // articles, side rows in sdt and bdt.
                foreach (var pos in positionen)
                {
                    if (pos is IArtikelPosition)
                        ++articlePosCounter;

                    // Adds the predecessor document IDs of all articles. This runs again for every
                    // position, and vorgängerbelegIDs stops repeats. In tender documents,
                    // predecessors that are main documents or that cannot be loaded are skipped.
                    foreach (var vorgängerArtikelPosition in beleg.Positionen.ToCloneArray().OfType<IArtikelPosition>())
                    {
                        // vorgängerbelegIDs is a class field, so the IDs gathered here stay
                        // available after the method returns. They hold the predecessor document
                        // IDs of every article in beleg.
                        if (DatensatzToolkit.IsValidID(vorgängerArtikelPosition.VorgängerBelegID) && !vorgängerbelegIDs.Contains(vorgängerArtikelPosition.VorgängerBelegID))
                        {
                            if (BelegTypen.IstGAEB_Beleg(beleg.TypSchlüssel))
                            {
                                // Loads only the header of the predecessor, enough to check its
                                // type.
                                var vorgängerBeleg = BelegController.BelegKopfLaden(vorgängerArtikelPosition.VorgängerBelegID, null, false);
                                if (vorgängerBeleg == null || BelegTypen.IstHauptbeleg(vorgängerBeleg.BelegTyp))
                                    continue;
                            }
                            vorgängerbelegIDs.Add(vorgängerArtikelPosition.VorgängerBelegID);
                        }
                    }

                    // The row is built for every position, but it is added to dt only at the end,
                    // depending on DruckUnterdrücken and the price.
                    var row = dt.NewRow();
                    row[dcBelegID] = druckBeleg.ID;
                    row[dcPosID] = pos.ID;
                    if (pos is IArtikelPosition)
                        row[dcBestellungPosID] = (pos as IArtikelPosition).BestellungsPositionID;
                    // BelegPosition comes from the list as numbered above, which for tender
                    // invoices is the renumbered merged list.
                    row[dcPos] = pos.BelegPosition;
                    // Every text column starts empty, so later checks with string.IsNullOrEmpty
                    // and Equals("") see a string and not DBNull.
                    row[dcPositionsanzeige] = "";
                    // Short code of the printed document's type, written into every row.
                    row[dcBelegKürzel] = BelegeToolkit.BelegTypKurzzeichenExt(druckBeleg.BelegTyp);
                    row[dcTyp] = BelegeToolkit.PositionsTypKürzelExt(pos.PositionsTyp);
                    row[dcTypID] = (int)pos.PositionsTyp;
                    row[dcFormatPositionsTyp] = "";
                    row[dcBestellnummer] = "";
                    row[dcZeichnungsnummer] = "";
                    row[dcKundenposition] = "";
                    row[dcQuellzeile] = "";
                    row[dcQuellzeileABR] = "";
                    row[dcProformabezug] = "";
                    row[dcFälligkeitsdatum] = "";
                    row[dcFälligkeitsdatum2] = "";
                    row[dcMHD] = "";
                    row[dcAlternativ] = "";
                    row[dcBelegNr2] = "";
                    // Every row carries the document version, so the report can show it without a
                    // header lookup.
                    row[dcVersion] = druckBeleg.Version;
                    row[dcRabattiertePreise] = rabattierte_preise;
                    row[dcReverseCharge] = reverseCharge;

                    // The column keeps DBNull when the document has no BruttoNetto value.
                    if (druckBeleg.BruttoNetto != null)
                    {
                        row[dcBruttoNetto] = druckBeleg.BruttoNetto;
                    }

                    // Weight columns show when any position asks for single or total weight.
                    if (druckBeleg.Positionen.Count > 0)
                        row[dcGewichtDrucken] = druckBeleg.Positionen.ToCloneArray().Any(p => (p.ArtikelDruckAnsicht & (ArtikelDruckAnsicht.PositionsgewichtEinzel | ArtikelDruckAnsicht.PositionsgewichtGesamt)) != 0);

                    {
                        // No flags by default. Articles take the position's view, text positions
                        // their own view later, and all view-dependent checks below read this
                        // variable.
                        var drAnsicht = default(ArtikelDruckAnsicht);

                        // With one common delivery address, it is printed once, on the first
                        // article position.
                        if (articlePosCounter == 1 && lieferanschriftdrucken && !mehrereLieferanschriftenvorhanden
                             && lieferanschriftbelegkopf != null && pos is IArtikelPosition)
                        {
                            // The label is the document-type-specific name of the delivery address
                            // view flag.
                            row[dcAnschriftTyp] = ((ArtikelDruckAnsicht.Lieferanschrift).BelegSpezifischeBezeichnung(druckBeleg.BelegTyp) + ":");
                            row[dcLieferanschrift] = LieferanschriftString(lieferanschriftbelegkopf);
                            if (separaterAnsprechpartner)
                                row[dcAnsprechpartner] = lieferanschriftbelegkopf.AnsprechpartnerName;
                        }

                        // Null for text positions. Every article-only step below runs inside the
                        // ap != null branch.
                        var ap = pos as IArtikelPosition;
                        // MHD and due dates are read from the linked partial invoice position when
                        // there is one, otherwise from the position itself. For text positions
                        // apos is null.
                        var apos = ap != null && ap.GaebABRPos != null ? ap.GaebABRPos : ap;

                        // A label printer at 203 dpi gets 100 x 150 labels, others A4.
                        var labelSize = ZephirEinrichtung.GetEinrichtung().EtikettenDruckerDPI == 203 ? LabelSize.Label100X150 : LabelSize.LabelA4;
                        var drueckeMitQrCode = beleg != null;

                        // Barcodes belegnummer
                        if (drueckeMitQrCode & !string.IsNullOrEmpty(beleg.BelegNummer.ToString()))
                        {
                            // The number goes into one column as text for a barcode field, and a
                            // Code 128 graphic path goes into another column.
                            row[dcBelegnummer1_4BC] = beleg.BelegNummer;
                            row[dcBelegnummer1_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(beleg.BelegNummer.ToString(), false, labelSize);
                        }
                        // Barcodes kundennummer
                        if (beleg != null & !string.IsNullOrEmpty(beleg.Geschäftspartner.EigeneNummer.ToString()))
                        {
                            // Same pair for the partner's own number: text for a barcode field and
                            // a Code 128 graphic path.
                            row[dcLieferantenNummer4BC] = beleg.Geschäftspartner.EigeneNummer;
                            row[dcLieferantenGrafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(beleg.Geschäftspartner.EigeneNummer.ToString(), false, labelSize);
                        }

                        // Everything up to the text-position part applies to articles only.
                        if (ap != null)
                        {
                            // Starts at -1, so the first article position is 0. The reference
                            // number is taken there.
                            ++posCounter;
                            var artikel = ap.Artikel;

                            // The customer article number of the position is written onto the
                            // article object, so it holds for everything read from that article
                            // afterwards.
                            if (artikel != null && ap.Kundenartikelnummer != "")
                                artikel.Kundenartikelnummer = ap.Kundenartikelnummer;

                            // Stays null for articles without a base article. The picture, RoHS
                            // and purchase unit label then fall back or stay empty.
                            Basisartikel bartikel = null;

                            if (artikel != null && artikel.BasisArtikel != null)
                            {
                                bartikel = artikel.BasisArtikel;

                                // Base article version and its start date go into their own
                                // columns.
                                row[dc_baVersion] = bartikel.Version;
                                if (bartikel.VersionVon != null)
                                    row[dc_baDateVersionVon] = bartikel.VersionVon.Datum;

                                // RoHS is stored as 1 or 0, not as bool.
                                row[dcRohs] = bartikel.Rohs != false ? 1 : 0;

                                // Country and region names are only read with the RoHS print
                                // setting. An ID of zero means none is set.
                                if ((druckBeleg.BelegDruckeinstellungen & BelegDruckeinstellungen.Rohs) != 0)
                                {
                                    if (bartikel.IntraLandID != 0)
                                    {
                                        // The ID is placed into the SQL text directly. A missing
                                        // row leaves the country column DBNull.
                                        var pro = (cn.getScalar($"SELECT {cn.Functions.SQL_Cache.ExpressionString} aLandname FROM land WHERE LandID={bartikel.IntraLandID}"));
                                        if (pro != null)
                                            row[dcIntraLand] = pro.ToString();
                                    }

                                    if (bartikel.IntraRegionID != 0)
                                    {
                                        var pro = cn.getScalar($"SELECT {cn.Functions.SQL_Cache.ExpressionString} aBundName FROM bundesland WHERE BundID={bartikel.IntraRegionID}");
                                        if (pro != null)
                                            row[dcIntraRegion] = pro.ToString();
                                    }
                                    // The goods number is only written with the RoHS setting.
                                    row[dcWarennummer] = bartikel.WarenNummer;
                                }
                            }

                            // Finds the reference number (BelegNummer2) of the main document. It
                            // goes through a picking slip in between when there is one, and falls
                            // back to the order position or to the call-off contract. On plain
                            // invoices it reads two predecessor levels; an invoice straight from an
                            // order position without a predecessor uses that order position, and a
                            // position entered without a predecessor its own document.
                            if (referennummerdrucke)
                            {
                                // Starts as the direct predecessor. The invoice and delivery note
                                // branches may replace it with the position one level further
                                // back.
                                var _pos = ap.VorgängerPosition;

                                IArtikelPosition p = null;
                                IArtikelPosition qpos = null;

                                // For a tender invoice from an order, the order position is the
                                // source and _pos stays that same order position.
                                if (BelegTypen.IstGAEB_Rechnung(beleg.TypSchlüssel) && ap.VorgängerPosition != null && ap.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Auftrag)
                                {
                                    qpos = ap.VorgängerPosition;
                                }
                                else if (beleg.BelegTyp == BelegTyp.Ausgangsrechnung)
                                {
                                    // On a plain invoice p is the direct predecessor. A picking
                                    // slip behind it is skipped, so qpos points at the order
                                    // position.
                                    p = ap.VorgängerPosition;
                                    if (p?.VorgängerPosition?.Beleg.BelegTyp == BelegTyp.Rüstschein)
                                        qpos = p.VorgängerPosition.VorgängerPosition;
                                    else
                                        qpos = p?.VorgängerPosition;
                                    // When the source is an order (directly or through a picking
                                    // slip), the main document is the order position's
                                    // predecessor. Without one it is the order position's own
                                    // order position.
                                    if (p?.VorgängerPosition?.Beleg.BelegTyp == BelegTyp.Auftrag || p?.VorgängerPosition?.Beleg.BelegTyp == BelegTyp.Rüstschein)
                                    {
                                        _pos = qpos.VorgängerPosition;
                                        if (_pos == null)
                                        {
                                            _pos = qpos.BestellungsPosition;
                                        }
                                    }
                                }
                                else if (beleg.BelegTyp == BelegTyp.Lieferschein && ap.Beleg.BelegTyp == BelegTyp.Lieferschein)
                                {
                                    // Delivery notes skip a picking slip in the same way and then
                                    // step from an order to its predecessor.
                                    if (ap.VorgängerPosition?.Beleg.BelegTyp == BelegTyp.Rüstschein)
                                    {
                                        qpos = ap.VorgängerPosition.VorgängerPosition;
                                    }
                                    else
                                        qpos = ap.VorgängerPosition;

                                    if (qpos?.Beleg.BelegTyp == BelegTyp.Auftrag)
                                    {
                                        _pos = qpos.VorgängerPosition;
                                        if (_pos == null)
                                        {
                                            _pos = qpos.BestellungsPosition;
                                        }
                                    }
                                }

                                if (_pos != null)
                                {
                                    // hauptbelegnr2 is a class field. If neither branch assigns
                                    // it, for example when _pos is null and the order position's
                                    // document is a call-off contract, it keeps the value from the
                                    // previous position.
                                    hauptbelegnr2 = _pos.Beleg.BelegTyp == BelegTyp.Abrufvertrag ? GetHauptBelegBelegnummer2(ap) : ap.BestellungsPosition.Beleg.BelegNummer2;
                                }
                                else if (ap.BestellungsPosition.Beleg.BelegTyp != BelegTyp.Abrufvertrag)
                                {
                                    // Without a main document position, the order position's
                                    // document supplies the reference, unless that document is a
                                    // call-off contract.
                                    hauptbelegnr2 = ap.BestellungsPosition.Beleg.BelegNummer2;
                                }

                                // If the main document has the same reference as this document, or
                                // none, the reference one level further back is used.
                                if ((hauptbelegnr2 == beleg.BelegNummer2 || hauptbelegnr2 == null) && qpos != null && qpos.VorgängerPosition != null)
                                {
                                    // One level back from the source position. For example, an
                                    // invoice whose order shares the invoice's reference prints
                                    // the reference of the order's predecessor.
                                    hauptbelegnr2 = qpos.VorgängerPosition.Beleg.BelegNummer2;
                                }

                                // Null becomes empty, so the comparisons below and the
                                // document-wide fields never see null.
                                if (hauptbelegnr2 == null)
                                    hauptbelegnr2 = "";
                                // The first article position sets the document-wide reference
                                // number.
                                if (posCounter == 0)
                                    referenznummer = hauptbelegnr2;

                                // A reference is printed only when it differs from the one before,
                                // and never when it equals this document's own reference.
                                if (referenznummervergleich != hauptbelegnr2 && hauptbelegnr2 != beleg.BelegNummer2)
                                {
                                    // referenznummervergleich is a class field holding the last
                                    // printed reference, so equal references on consecutive
                                    // articles print once.
                                    row[dcBelegNr2] = hauptbelegnr2;
                                    referenznummervergleich = hauptbelegnr2;
                                }

                                // The first non-empty reference of the print is kept in the class
                                // field firstBelegNr2.
                                if (firstBelegNr2 == null && !string.IsNullOrEmpty(hauptbelegnr2))
                                    firstBelegNr2 = hauptbelegnr2;
                            }

                            // From here the article's own view flags decide what is printed for
                            // this row.
                            drAnsicht = ap.ArtikelDruckAnsicht;

                            // Requires the Bild view flag, a base article and non-empty image
                            // data.
                            if (((int)drAnsicht & (int)ArtikelDruckAnsicht.Bild) != 0 && bartikel != null && bartikel.ImageData?.Length > 0)
                                row[dcBild] = bartikel.ImageData;

                            // A picture from the parts list takes precedence over the article
                            // picture.
                            if (((int)drAnsicht & (int)ArtikelDruckAnsicht.Bild) != 0 && ap.Stückliste?.ImageData?.Length > 0)
                                row[dcBild] = ap.Stückliste.ImageData;

                            // Empty article numbers and "*" mark free positions. These get no
                            // variant ID and no article number. Calculation articles print the
                            // article's own number and fall back to "*".
                            if (ap.ArtikelNummer != "" && ap.ArtikelNummer != "*")
                            {
                                // Article ID, or zero when the position has no article object.
                                row[dcVariantenID] = artikel == null ? 0 : ap.Artikel.ID;
                                if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Artikelnummer))
                                {
                                    var artikelNummer = (ap.PositionsTyp != PositionsTyp.Kalkulationsartikel) ? ap.ArtikelNummer : (artikel?.Artikelnummer ?? "*");
                                    // The number is embedded in a translated label text, not
                                    // stored on its own.
                                    row[dcNum] = "Art.-Nr.: {0}".Translate(artikelNummer);
                                }
                            }
                            if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Artikelnummer2))
                            {
                                var artikelNummer2 = ap.ArtikelNummer2;
                                // Only a non-empty second article number produces the labelled
                                // text.
                                if (artikelNummer2 != "")
                                    row[dcNum2] = "Art.-Nr.2: {0}".Translate(artikelNummer2);
                            }

                            if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Kundenartikelnummer))
                            {
                                var kundenArtikelnummer = ap.Kundenartikelnummer;
                                if (kundenArtikelnummer != "")
                                {
                                    row[dcKNum] = "Kunden-Art.-Nr.: {0}".Translate(kundenArtikelnummer);
                                    row[dcKNumGrafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(kundenArtikelnummer, 130, labelSize);
                                }
                            }

                            // Calculation positions leave the cash discount column at the value it
                            // already has.
                            if (ap.PositionsTyp != PositionsTyp.Kalkulation)
                                row[dcSkonto] = ap.Skontierbar;

                            // For tender documents manual numbering uses the tender alternative
                            // number, otherwise the normal alternative number.
                            if (druckBeleg.IstGaebBeleg)
                            {
                                row[dcPositionsanzeige] = ((int)belegDruckeinstellungen & (int)BelegDruckeinstellungen.ManuellePositionsnummern) != 0 ? ap.BelegPositionsNummerAlternativGaeb : ap.BelegPositionsNummer;
                            }
                            else
                            {
                                row[dcPositionsanzeige] = ((int)belegDruckeinstellungen & (int)BelegDruckeinstellungen.ManuellePositionsnummern) != 0 ? ap.BelegPositionsNummerAlternativ : ap.BelegPositionsNummer;
                            }
                            // The language variant is stored as RTF. When it is empty after
                            // conversion, the plain Bezeichnung1 is used.
                            var pbz1 = RichTextConverter.ConvertRtfToText(ap.ArtikelbezeichnungSprachvariante);
                            row[dcBez1] = (pbz1 == string.Empty) ? ap.Bezeichnung1 : pbz1;
                            // The second description needs both the Bezeichnung2 view flag and a
                            // non-null Bezeichnung2, with the same language fallback.
                            if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Bezeichnung2) && ap.Bezeichnung2 != null)
                            {
                                var pbz2 = RichTextConverter.ConvertRtfToText(ap.Artikelbezeichnung2Sprachvariante);
                                row[dcBez2] = (pbz2 == string.Empty) ? ap.Bezeichnung2 : pbz2;
                            }
                            // The Menge extension formats the quantity for display, so the column
                            // holds text.
                            row[dcMenge] = ap.Menge.Menge();
                            // The unit name is given in the recipient's language via its ISO code.
                            row[dcEinheit] = ap.WaWiEinheit.Bezeichnung_ML(empfängerSpracheIsoCode);

                            // Purchase documents bought in a sales unit also show the quantity and
                            // price converted to the purchase unit. Example: 10 pieces at factor 5
                            // show as 2 of the purchase unit. Price per purchase unit is
                            // EinzelPreis times factor times MengeProPreis.
                            if (IstEinkaufbeleg && ap.bEkVkEinheitenUnterschiedlich && ap.bVerkaufseinheitAusgewählt && ap.EinheitUmrechnungsFaktorZurAnzeige != 0)
                            {
                                row[dcEntsprichtMenge] = FMath.Round(ap.Menge / ap.EinheitUmrechnungsFaktorZurBerechnung, ze.MengenangabenNKS).ToString();
                                // The purchase unit comes from the supplier article when there is
                                // one, otherwise from the base article's purchase unit.
                                row[dcEntsprichtEinheit] = (ap.Lieferantenartikel == null ? ap.Artikel.BasisArtikel.EkEinheit : ap.Lieferantenartikel.WaWiEinheit).Bezeichnung_ML(empfängerSpracheIsoCode);
                                row[dcEntsprichtEinzelpreis] =
                                    druckBeleg.BW_zu_GUI(
                                        ap.EinzelPreis * ap.EinheitUmrechnungsFaktorZurBerechnung * ap.MengeProPreis,
                                        npreis);
                            }

                            // Without prices only the price-unit column is set. The other price
                            // cells stay DBNull.
                            if (breitesGebinde)
                                row[dcEinzelpreisProEinheit] = "";
                            else
                            {
                                // Unit and sales price use npreis decimal places through the
                                // document's display conversion.
                                row[dcEinzelpreis] = druckBeleg.BW_zu_GUI(ap.EinzelPreis, npreis);
                                row[dcVerkaufspreis] = druckBeleg.BW_zu_GUI(ap.VKpreis, npreis);

                                // A calculation position whose quantity equals the price quantity
                                // shows as 1 at price unit 1, not as the quantity.
                                if (ap.MengeProPreis != decimal.One && ap.PositionsTyp == PositionsTyp.Kalkulation && ap.Menge == ap.MengeProPreis)
                                {
                                    row[dcEinzelpreisPro] = druckBeleg.BW_zu_GUI(decimal.One, npreis);
                                    row[dcMenge] = (decimal.One).Menge();
                                }
                                else
                                {
                                    // The normal case shows the price quantity, such as 100 for a
                                    // price per hundred.
                                    row[dcEinzelpreisPro] = druckBeleg.BW_zu_GUI(ap.MengeProPreis, npreis);
                                }

                                // Supplier article unit first, then the base article's purchase
                                // unit, then an empty string.
                                row[dcEinzelpreisProEinheit] = ((ap.Lieferantenartikel == null) ? ((bartikel == null) ? "" : bartikel.EkEinheit.Bezeichnung_ML(empfängerSpracheIsoCode)) : ap.Lieferantenartikel.WaWiEinheit.Bezeichnung_ML(empfängerSpracheIsoCode)) ?? "";

                                // Alternative positions get no total, so they do not look like
                                // part of the sum.
                                if (ap.AlternativPosition == AlternativPosition.Normal)
                                {
                                    // Both branches read GesamtPreis. The total is shown with 2
                                    // decimals.
                                    var brutto_cost = ap is FolgeArtikelPosition ? ap.GesamtPreis : ap.GesamtPreis;

                                    row[dcGesamtpreis] = druckBeleg.BW_zu_GUI(brutto_cost, 2);
                                }

                                // With discounted prices the discount column reads zero.
                                if (rabattierte_preise)
                                    row[dcRabatt] = 0.0M;
                                else if (Positionsrabatt)
                                    row[dcRabatt] = ap.Rabatt;
                            }

                            // Receipt printing uses the letter labels from the start, other prints
                            // the tax key number.
                            row[dcPosSteuerSchluessel] = !Kassenbondruck ? ap.Steuerschlüssel.StSchlNr.ToString() : dictStSchl[ap.Steuerschlüssel.ID];
                            // Ties the row to its subtotal group. Text positions reset this to
                            // zero further down.
                            row[dcXTeilsumme] = ap.TeilsummenZugehörigkeit;

                            // Serial, batch and drawing numbers print only when the view asks for
                            // them, single objects exist, and the article tracks at least one of
                            // these kinds.
                            var seriennummern = (drAnsicht & ArtikelDruckAnsicht.Seriennummern) != 0
                                                && (ap.EinzelObjekte.Count != 0)
                                                && (ap.ChargenBehandlung != ChargenBehandlung.Keine || ap.SerialBehandlung != SerialBehandlung.Keine || ap.ZeichnungsnummerBehandlung != ZeichnungsnummerBehandlung.Keine);

                            // The parts list serial number is printed independently of the single
                            // objects.
                            if ((drAnsicht & ArtikelDruckAnsicht.Seriennummern) != 0 && ap.PositionsTyp == PositionsTyp.Artikel && ap?.Stückliste != null && !(string.IsNullOrEmpty(ap.Stückliste.SL_Seriennummer)))
                            {
                                row[dcStuecklistenSnr] = ap.Stückliste.SL_Seriennummer;
                                row[dcStuecklistenSnrGrafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(ap.Stückliste.SL_Seriennummer, false, labelSize);
                            }

                            // str and strTmp collect storage area and storage place text for
                            // warehouse printing.
                            var str = "";
                            var strTmp = "";
                            // Storage places keyed by ID, so a place shared by several single
                            // objects is listed once.
                            var lagerPlatzBereiche = new Dictionary<int, LagerPlatz>();

                            if (seriennummern)
                            {
                                var sn = "S/N: ".Translate();
                                var cn2 = "C/N: ".Translate();
                                var zn = "Z/N: ".Translate();

                                // Counts the managed number kinds, from zero to three. For
                                // example, an article with serial and batch numbers gives 2 and so
                                // uses one row per single object.
                                var anzahlDrucke = 0
                                                   + (ap.SerienNrVerw != SerienNrVerw.Keine && (drAnsicht & ArtikelDruckAnsicht.Seriennummern) != 0 ? 1 : 0)
                                                   + (ap.ChargenNrVerw != ChargenNrVerw.Keine && (drAnsicht & ArtikelDruckAnsicht.Seriennummern) != 0 ? 1 : 0)
                                                   + (ap.ZeichnungsNrVerw != ZeichnungsNrVerw.Keine && (drAnsicht & ArtikelDruckAnsicht.Seriennummern) != 0 ? 1 : 0);

                                var bDisplayMHD = ((int)drAnsicht & (int)ArtikelDruckAnsicht.MHD) != 0 && (apos != null && apos.Artikel != null
                                                                                                                    && apos.Artikel.BasisArtikel != null && apos.Artikel.BasisArtikel.MHD);

                                // With exactly one kind of number and no best-before date, all
                                // numbers of the position are joined into one line (Modus 1).
                                // Otherwise each single object gets its own row (Modus 0).
                                if (anzahlDrucke == 1 && !bDisplayMHD)
                                {
                                    // snrow collects the joined numbers. snrow2 becomes the single
                                    // sdt row of this position.
                                    var snrow = new StringBuilder();
                                    var snrow2 = sdt.NewRow();//Zusammenfassung von mehreren SerialNummern in einer Zeile bzw Reportfield
                                    snrow2[dcSPos] = ap.ID;

                                    // The kind is chosen by SerienNrVerw first, then
                                    // ChargenNrVerw, and drawing numbers otherwise.
                                    if (ap.SerienNrVerw != SerienNrVerw.Keine)
                                    {
                                        if (ap.EinzelObjekte.Count > 0)
                                            snrow.Append(sn);

                                        // In serial mode every single object also gets a bdt
                                        // barcode row.
                                        foreach (var eO in ap.EinzelObjekte)
                                        {
                                            snrow.Append(eO.Serial).Append(", ");
                                            // Neutral defaults first, then the real values
                                            // overwrite them.
                                            var drow = bdt.NewRow();
                                            drow[dcbPosID] = 0;
                                            drow[dcbPosNummer] = "";
                                            drow[dcbKundenArtikelNummer] = "";
                                            drow[dcbSerienNummer] = "";
                                            drow[dcbSerienNummerStückliste] = "";
                                            drow[dcbSerienNummerGrafikpfad] = "";
                                            drow[dcbSerienNummerStücklisteGrafikpfad] = "";

                                            if (eO.MHD != null && ((int)drAnsicht & (int)ArtikelDruckAnsicht.MHD) != 0)
                                                drow[dcbMHD] = eO.MHD;
                                            drow[dcbPosID] = ap.ID;
                                            if (belegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.ManuellePositionsnummern))
                                            {
                                                // Under manual numbering the alternative number of
                                                // pos is used, otherwise the article's position
                                                // number.
                                                drow[dcbPosNummer] = pos.BelegPositionsNummerAlternativ;
                                            }
                                            else
                                            {
                                                drow[dcbPosNummer] = ap.BelegPositionsNummer;
                                            }

                                            drow[dcbKundenArtikelNummer] = ap.Kundenartikelnummer;
                                            drow[dcbSerienNummer] = eO.Serial;

                                            if ((drAnsicht & ArtikelDruckAnsicht.Seriennummern) != 0 && ap.PositionsTyp == PositionsTyp.Artikel && ap?.Stückliste != null && !(string.IsNullOrEmpty(ap.Stückliste.SL_Seriennummer)))
                                            {
                                                drow[dcbSerienNummerStückliste] = ap.Stückliste.SL_Seriennummer;
                                                drow[dcbSerienNummerStücklisteGrafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(ap.Stückliste.SL_Seriennummer, false, labelSize);
                                            }
                                            // Each serial gets its own Code 128 graphic path.
                                            drow[dcbSerienNummerGrafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(eO.Serial, false, labelSize);

                                            // Added per single object, so bdt has one row per
                                            // serial number.
                                            bdt.Rows.Add(drow);
                                            // These columns are overwritten for every object, so
                                            // the joined row ends with the last object's serial
                                            // and graphic.
                                            snrow2[dcSSeriennummer4BC] = eO.Serial;
                                            snrow2[dcSSeriennummerGrafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(eO.Serial, false, labelSize);

                                            // Storage places are only collected for warehouse
                                            // printing.
                                            if (eO.LagerplatzVgPos != null && LagerDruck && !lagerPlatzBereiche.ContainsKey(eO.LagerplatzVgPos.ID))
                                                lagerPlatzBereiche.Add(eO.LagerplatzVgPos.ID, eO.LagerplatzVgPos);
                                        }
                                    }
                                    else
                                        if (ap.ChargenNrVerw != ChargenNrVerw.Keine)
                                    {
                                        if (ap.EinzelObjekte.Count > 0)
                                            snrow.Append(cn2);

                                        foreach (var eO in ap.EinzelObjekte)
                                        {
                                            // The batch and drawing branches add no rows to bdt,
                                            // and the fallback barcode row below is skipped
                                            // because single objects exist.
                                            snrow.Append(eO.Charge).Append(", ");

                                            if (eO.MHD != null && ((int)drAnsicht & (int)ArtikelDruckAnsicht.MHD) != 0)
                                                snrow2[dcSMHD] = eO.MHD;

                                            // As with serials, the last batch fills the barcode
                                            // columns.
                                            snrow2[dcSChargennummer4BC] = eO.Charge;
                                            snrow2[dcSChargennummerGrafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(eO.Charge, false, labelSize);

                                            if (eO.LagerplatzVgPos != null && LagerDruck && !lagerPlatzBereiche.ContainsKey(eO.LagerplatzVgPos.ID))
                                                lagerPlatzBereiche.Add(eO.LagerplatzVgPos.ID, eO.LagerplatzVgPos);
                                        }
                                    }
                                    else
                                    {
                                        if (ap.EinzelObjekte.Count > 0)
                                            snrow.Append(zn);

                                        foreach (IPositionsEinzelObjekt eO in ap.EinzelObjekte)
                                        {
                                            // Drawing numbers are joined the same way as serials
                                            // and batches.
                                            snrow.Append(eO.Zeichnungsnummer).Append(", ");

                                            if (eO.MHD != null && ((int)drAnsicht & (int)ArtikelDruckAnsicht.MHD) != 0)
                                                snrow2[dcSMHD] = eO.MHD;

                                            snrow2[dcSZeichnungsnummer4BC] = eO.Zeichnungsnummer;
                                            snrow2[dcSZeichnungsnummerGrafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(eO.Zeichnungsnummer, false, labelSize);

                                            if (eO.LagerplatzVgPos != null && LagerDruck && !lagerPlatzBereiche.ContainsKey(eO.LagerplatzVgPos.ID))
                                                lagerPlatzBereiche.Add(eO.LagerplatzVgPos.ID, eO.LagerplatzVgPos);
                                        }
                                    }

                                    // Removes the trailing ", " from the joined list.
                                    if (snrow.Length > 1 && snrow[snrow.Length - 2] == ',')
                                        snrow.Length = snrow.Length - 2;

                                    // The joined list goes into the serial number column whatever
                                    // the kind, with its prefix in front.
                                    snrow2[dcSSerienNummern] = snrow.ToString();

                                    // Mode 1 marks the joined single row. Mode 0 below marks rows
                                    // per single object.
                                    snrow2[dcSModus] = 1;
                                    sdt.Rows.Add(snrow2);
                                }
                                else
                                {
                                    // One sdt row and one bdt row per single object.
                                    foreach (IPositionsEinzelObjekt eO in ap.EinzelObjekte)
                                    {
                                        var row2 = sdt.NewRow();
                                        row2[dcSPos] = ap.ID;
                                        // Batch, serial and their barcode columns are all filled,
                                        // even when the article manages only one of the kinds.
                                        row2[dcSCharge] = eO.Charge;

                                        row2[dcSSerienNummern] = eO.Serial;
                                        row2[dcSSeriennummer4BC] = eO.Serial;
                                        row2[dcSChargennummer4BC] = eO.Charge;

                                        if (eO.MHD != null && ((int)drAnsicht & (int)ArtikelDruckAnsicht.MHD) != 0)
                                        {
                                            // Best-before dates are never shown as calendar weeks.
                                            var mhdstr = GetDatumsString(eO.MHD.Datum, false);
                                            row2[dcSMHD] = mhdstr;
                                        }

                                        // Graphics are made for all three kinds, including empty
                                        // ones.
                                        row2[dcSSeriennummerGrafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(eO.Serial, false, labelSize);
                                        row2[dcSChargennummerGrafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(eO.Charge, false, labelSize);
                                        row2[dcSZeichnungsnummerGrafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(eO.Zeichnungsnummer, false, labelSize);

                                        var drow = bdt.NewRow();
                                        drow[dcbPosID] = 0;
                                        drow[dcbPosNummer] = "";
                                        drow[dcbKundenArtikelNummer] = "";
                                        drow[dcbSerienNummer] = "";
                                        drow[dcbSerienNummerStückliste] = "";
                                        drow[dcbSerienNummerGrafikpfad] = "";
                                        drow[dcbSerienNummerStücklisteGrafikpfad] = "";
                                        drow[dcbPosID] = ap.ID;

                                        // Here the alternative number is used whenever it is
                                        // non-empty, otherwise BelegPosition. This rule is
                                        // independent of the manual numbering setting.
                                        drow[dcbPosNummer] = pos.BelegPositionsNummerAlternativ != "" ? pos.BelegPositionsNummerAlternativ : pos.BelegPosition;
                                        drow[dcbKundenArtikelNummer] = ap.Kundenartikelnummer;

                                        if (eO.MHD != null && ((int)drAnsicht & (int)ArtikelDruckAnsicht.MHD) != 0)
                                        {
                                            var mhdstr = GetDatumsString(eO.MHD.Datum, false);
                                            drow[dcbSerienNummer] = mhdstr;
                                        }
                                        // The serial number takes this column and replaces the
                                        // best-before date written just before.
                                        drow[dcbSerienNummer] = eO.Serial;

                                        // Parts list serial and its graphic, or empty strings
                                        // without a parts list.
                                        drow[dcbSerienNummerStückliste] = (ap.Stückliste != null ? ap.Stückliste.SL_Seriennummer : "");
                                        drow[dcbSerienNummerGrafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(eO.Serial, false, labelSize);
                                        drow[dcbSerienNummerStücklisteGrafikpfad] = (ap.Stückliste != null ? LagerBarcode.GeneriereBarcodeUndGrafik_Code128(ap.Stückliste.SL_Seriennummer, false, labelSize) : "");

                                        bdt.Rows.Add(drow);

                                        // Storage places are collected for warehouse printing, as
                                        // in the joined mode.
                                        if (eO.LagerplatzVgPos != null && LagerDruck && !lagerPlatzBereiche.ContainsKey(eO.LagerplatzVgPos.ID))
                                            lagerPlatzBereiche.Add(eO.LagerplatzVgPos.ID, eO.LagerplatzVgPos);

                                        // Version and drawing number are only filled with the
                                        // Zeichnungsnummer view flag.
                                        if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Zeichnungsnummer))
                                        {
                                            row2[dcSVersion] = eO.Version;
                                            row2[dcSZeichnungsnummer] = eO.Zeichnungsnummer;
                                            row2[dcSZeichnungsnummer4BC] = eO.Zeichnungsnummer;
                                        }
                                        // Each row shows the quantity of its single object in the
                                        // position's unit.
                                        row2[dcSMenge] = eO.Menge;
                                        row2[dcSEinheit] = ap.WaWiEinheit.Bezeichnung_ML(empfängerSpracheIsoCode);
                                        row2[dcSModus] = 0;
                                        sdt.Rows.Add(row2);
                                    }
                                }

                                // A value of 2 switches the report to the batch table for this
                                // position.
                                row[dcChargentabelleAnzeigen] = 2;
                            }
                            else if (LagerDruck)
                            {
                                // Without single objects, warehouse printing shows the target
                                // storage of the order position, or of the position itself when
                                // there is no order position.
                                var lagerPlatz = ap.BestellungsPosition == null ? ap.ZielLager : ap.BestellungsPosition.ZielLager;
                                // The storage area of the target storage, or the translated
                                // "(lagerlos)" when none is set.
                                str = lagerPlatz == null ? "(lagerlos)".Translate() : lagerPlatz.LagerBereich.ToString();
                                // A default place gets no place number.
                                strTmp = (lagerPlatz == null || lagerPlatz.IsDefault) ? "" : lagerPlatz.Nummer.ToString();
                            }

                            // Positions without single objects still get one barcode row, so the
                            // barcode table lists every article.
                            if (ap != null && ap.EinzelObjekte.Count == 0)
                            {
                                var drow = bdt.NewRow();
                                drow[dcbPosID] = 0;
                                drow[dcbPosNummer] = "";
                                drow[dcbKundenArtikelNummer] = "";
                                drow[dcbSerienNummer] = "";
                                drow[dcbSerienNummerStückliste] = "";
                                drow[dcbSerienNummerGrafikpfad] = "";
                                drow[dcbSerienNummerStücklisteGrafikpfad] = "";

                                // apos may be the linked partial invoice position, so its
                                // best-before date is used.
                                if (apos.MHD != null && ((int)drAnsicht & (int)ArtikelDruckAnsicht.MHD) != 0)
                                {
                                    var mhdstr = GetDatumsString(apos.MHD.Datum, false);
                                    drow[dcbSerienNummer] = mhdstr;
                                }

                                // The barcode row belongs to the article by its ID.
                                drow[dcbPosID] = ap.ID;

                                if (belegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.ManuellePositionsnummern))
                                {
                                    drow[dcbPosNummer] = pos.BelegPositionsNummerAlternativ;
                                }
                                else
                                {
                                    drow[dcbPosNummer] = ap.BelegPositionsNummer;
                                }

                                drow[dcbKundenArtikelNummer] = ap.Kundenartikelnummer;

                                if ((drAnsicht & ArtikelDruckAnsicht.Seriennummern) != 0 && ap.PositionsTyp == PositionsTyp.Artikel && ap?.Stückliste != null && !(string.IsNullOrEmpty(ap.Stückliste.SL_Seriennummer)))
                                {
                                    drow[dcbSerienNummerStückliste] = ap.Stückliste.SL_Seriennummer;
                                    drow[dcbSerienNummerStücklisteGrafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(ap.Stückliste.SL_Seriennummer, false, labelSize);
                                }

                                bdt.Rows.Add(drow);
                            }

                            if (LagerDruck)
                            {
                                // Records whether any storage place was appended, so the leading
                                // separator is only cut off in that case.
                                var first = false;
                                // Joins the storage areas and places seen in the single objects
                                // with " ,". Substring(2) removes the first separator, but only
                                // when at least one place was added.
                                foreach (LagerPlatz lp in lagerPlatzBereiche.Values)
                                {
                                    // For example, areas A and B give " ,A ,B", which Substring(2)
                                    // turns into "A ,B".
                                    str += (string.IsNullOrEmpty(lp.LagerBereich.ToString())) ? " ," : " ," + lp.LagerBereich.ToString();
                                    strTmp += (string.IsNullOrEmpty(lp.Bezeichnung)) ? " ," : " ," + lp.Bezeichnung;
                                    first = true;
                                }
                                if (first)
                                {
                                    str = str.Substring(2);
                                    strTmp = strTmp.Substring(2);
                                }
                                breitesGebinde = true;
                                // Written for every article under warehouse printing, even when
                                // both texts are empty.
                                row[dcLagerbereich] = str;
                                row[dcLagerPlatz] = strTmp;
                            }

                            // The names are swapped: kurztext holds LangText and langtext holds
                            // KurzText, with wavy underlines removed in both.
                            var kurztext = ap.LangText?.Replace("\\ulwave", "") ?? string.Empty;
                            var langtext = ap.KurzText?.Replace("\\ulwave", "") ?? string.Empty;

                            // Text1 is the short text followed by the note, or the note alone when
                            // the short text is empty or hidden.
                            if (RichTextConverter.ConvertRtfToText(ap.KurzText) == "" || (((int)drAnsicht & (int)ArtikelDruckAnsicht.Kurztext) == 0))
                            {
                                row[dcText1] = (RichTextConverter.ConvertRtfToText(ap.FLNotiz) == "") ? "" : RichTextConverter.BulletKorrektur(ap.FLNotiz);
                            }
                            else
                            {
                                // The short text, an RTF line break and the note are joined in
                                // that order.
                                row[dcText1] = (RichTextConverter.ConvertRtfToText(ap.FLNotiz) == "") ? RichTextConverter.BulletKorrektur(langtext) : RichTextConverter.ConcatRtf(RichTextConverter.BulletKorrektur(langtext), rtfUmbruch).ConcatRtf(RichTextConverter.BulletKorrektur(ap.FLNotiz));
                            }

                            // Text2 checks LangText and the Langtext flag, and it prints the
                            // variable kurztext, which holds the cleaned LangText.
                            row[dcText2] = (RichTextConverter.ConvertRtfToText(ap.LangText) == "" || ((int)drAnsicht & (int)ArtikelDruckAnsicht.Langtext) == 0) ? "" : RichTextConverter.BulletKorrektur(kurztext);

                            string faBemerkung;
                            // The key is rebuilt exactly like joinTA_Technr, so only technologies
                            // with a collected remark get a value.
                            if (((int)druckBeleg.BelegDruckeinstellungen & (int)BelegDruckeinstellungen.FA_Bemerkung) != 0 && ap.Artikel != null && dictTA_Bemerkung.TryGetValue(Util.JoinUInt64(druckBeleg.ID, ap.Artikel.TechnologieID), out faBemerkung))
                                row[dcFA_Bemerkung] = faBemerkung ?? "";

                            // dcMHD was set to an empty string at the start, so this writes the
                            // date unless the row already has one.
                            if (apos.MHD != null && string.IsNullOrEmpty(row[dcMHD].ToString()) && ((int)drAnsicht & (int)ArtikelDruckAnsicht.MHD) != 0)
                                row[dcMHD] = GetDatumsString(apos.MHD.Datum, false);

                            // Quantity already delivered on delivery notes for this order
                            // position, net of returns. With no delivery notes the sum is null and
                            // the value stays zero.
                            var geliefertSql = "SELECT SUM(einkaufartikelpositionen.fpMenge- einkaufartikelpositionen.fpRetoureMenge)  FROM einkaufartikelpositionen JOIN einkaufbeleg ON einkaufbeleg.BelegID=einkaufartikelpositionen.BelegID WHERE einkaufbeleg.BelegTyp="
                                + ((int)BelegTyp.Lieferschein).ToString()
                                + " AND einkaufartikelpositionen.BestellungArtikelPositionenID="
                                + ap.BestellungsPositionID.ToString();
                            // Stays zero when the query returns null, that is, when no delivery
                            // note exists.
                            decimal bereitsGeliefert = 0;
                            // The sum comes back as text and is parsed with decimal.Parse, which
                            // uses the current culture.
                            var geliefertText = cn.gettext(geliefertSql);
                            if (geliefertText != null)
                                bereitsGeliefert = decimal.Parse(geliefertText);

                            // Only for orders from a call-off contract with the
                            // Warerest_lt_Abrufvertrag setting.
                            if (((int)belegDruckeinstellungen & (int)BelegDruckeinstellungen.Warerest_lt_Abrufvertrag) != 0 && druckBeleg.BelegTyp == BelegTyp.Auftrag && ap.VorgängerPosition != null && ap.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Abrufvertrag)
                            {
                                // The extended call-off summary is behind license feature 10.
                                // Without it, only the remaining quantity is shown.
                                if (Lizenzen.CheckExtendedFeature(10))
                                {
                                    var einheit = ap.VorgängerPosition.WaWiEinheit.Bezeichnung_ML(empfängerSpracheIsoCode);
                                    // The tab characters inside the texts line up the three
                                    // call-off lines in the report.
                                    row[dcBereitsgeliefert] = "Bisherige Abrufmenge:\t\t{0} {1}".Translate(ap.VorgängerPosition.AbgerufeneMenge.Menge(), einheit);
                                    row[dcAbrufGesamtmenge] = "Zielmenge:\t\t\t\t\t{0} {1}".Translate(ap.VorgängerPosition.Menge.Menge(), einheit);
                                    row[dcAbgerufeneMenge] = "Offene Zielmenge:\t\t\t{0} {1}".Translate((ap.VorgängerPosition.Menge - ap.VorgängerPosition.AbgerufeneMenge).Menge(), einheit);
                                }
                                else
                                {
                                    var einheit = ap.VorgängerPosition.WaWiEinheit.Bezeichnung_ML(empfängerSpracheIsoCode);
                                    row[dcBereitsgeliefert] = "Warenrest laut Abrufvertrag: {0} {1}".Translate((ap.VorgängerPosition.Menge - ap.VorgängerPosition.AbgerufeneMenge).Menge(), einheit);
                                    // The delivered quantity is only appended on order
                                    // confirmations, and only when something was delivered.
                                    if (druckBeleg.DruckAsAUBestätigung && bereitsGeliefert != 0)
                                        row[dcBereitsgeliefert] = row[dcBereitsgeliefert]?.ToString() + " / bereits geliefert: {0} {1}".Translate(bereitsGeliefert.Menge(), einheit);
                                }
                            }
                            else if (!GaebModus)
                            {
                                // Other document types get their delivery remark only when not in
                                // tender mode.
                                switch (druckBeleg.BelegTyp)
                                {
                                    case BelegTyp.Auftrag:
                                        // The Teillieferung view flag only changes the wording.
                                        // Both forms state the quantity and unit.
                                        if (druckBeleg.DruckAsAUBestätigung && bereitsGeliefert != 0)
                                            row[dcBereitsgeliefert] = drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Teillieferung)
                                                ? bereitsGeliefert.Menge() + " " + ap.WaWiEinheit.Bezeichnung_ML(empfängerSpracheIsoCode) + " bereits geliefert".Translate()
                                                : "{0} {1} bereits geliefert".Translate(bereitsGeliefert.Menge(), ap.WaWiEinheit.Bezeichnung_ML(empfängerSpracheIsoCode));
                                        break;
                                    case BelegTyp.Bestellung:
                                        // Purchase orders show the call-off remainder only with
                                        // both the view flag and the setting.
                                        if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Teillieferung) && belegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.Warerest_lt_Abrufvertrag) && ap != null
                                            && ap.VorgängerPosition?.Beleg.BelegTyp == BelegTyp.EinkaufAbrufvertrag)
                                            row[dcBereitsgeliefert] = "Warenrest laut Abrufvertrag: {0} {1}".Translate((ap.VorgängerPosition.Menge - ap.VorgängerPosition.AbgerufeneMenge).Menge(), ap.VorgängerPosition.WaWiEinheit.Bezeichnung_ML(empfängerSpracheIsoCode));
                                        break;
                                    case BelegTyp.Lieferschein:
                                        // On delivery notes the remainder is the ordered quantity
                                        // minus everything delivered so far. Nothing is printed
                                        // when the remainder is zero.
                                        if (((int)drAnsicht & (int)ArtikelDruckAnsicht.Teillieferung) != 0 && ap.BestellungsPosition.Menge - bereitsGeliefert != 0)
                                            row[dcBereitsgeliefert] = "Teillieferung. Es werden noch {0} {1} nachgeliefert.".Translate((ap.BestellungsPosition.Menge - bereitsGeliefert).Menge(), ap.WaWiEinheit.Bezeichnung_ML(empfängerSpracheIsoCode));
                                        break;
                                    case BelegTyp.Rüstschein:
                                        if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Teillieferung))
                                        {
                                            // Picking slips from orders show the order's
                                            // remainder. Otherwise they show the picking slip's
                                            // own remainder.
                                            if (belegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.Warerest_lt_Abrufvertrag) && ap != null
                                                && ap.VorgängerPosition?.Beleg.BelegTyp == BelegTyp.Auftrag)
                                                row[dcBereitsgeliefert] = "Warenrest laut Auftrag: {0} {1}".Translate((ap.VorgängerPosition.Menge - ap.VorgängerPosition.AbgerufeneMenge).Menge(), ap.VorgängerPosition.WaWiEinheit.Bezeichnung_ML(empfängerSpracheIsoCode));
                                            else
                                                row[dcBereitsgeliefert] = "Warenrest laut Rüstschein: {0} {1}".Translate((ap.Menge - ap.AbgerufeneMenge).Menge(), ap.WaWiEinheit.Bezeichnung_ML(empfängerSpracheIsoCode));
                                        }
                                        break;
                                    case BelegTyp.Einlagerung:
                                        // Storage slips use the picking slip wording.
                                        if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Teillieferung))
                                            row[dcBereitsgeliefert] = "Warenrest laut Rüstschein: {0} {1}".Translate((ap.Menge - ap.AbgerufeneMenge).Menge(), ap.WaWiEinheit.Bezeichnung_ML(empfängerSpracheIsoCode));
                                        break;
                                }
                            }

                            // Returns and provisions use their own date texts and skip the general
                            // due date logic below.
                            if (apos.PositionsTyp == PositionsTyp.Rücksendung || apos.PositionsTyp == PositionsTyp.Beistellung)
                            {
                                var ohneDatum = false;
                                // Checks the date's string form against "1-1-1" to spot a position
                                // with no real due date.
                                if (apos.FälligkeitsDatum.ToString() == "1-1-1")
                                    ohneDatum = true;

                                // Provision requests print the delivery date only with
                                // AbweichendeLieferfrist.
                                if ((druckBeleg.BelegTyp != BelegTyp.Beistellanforderung || AbweichendeLieferfrist) && ((int)drAnsicht & (int)ArtikelDruckAnsicht.Fälligkeitsdatum) != 0 && apos.FälligkeitsDatum != null && !ohneDatum)
                                    row[dcFälligkeitsdatum] = "Anliefertermin: ".Translate() + GetDatumsString(apos.FälligkeitsDatum.Datum, positionsdatumInKalenderwochenAnzeigen);

                                // Two alternatives lead here: the normal Fälligkeitsdatum2 case,
                                // or a provision request with a deviating confirmed date and the
                                // Fälligkeitsdatum flag.
                                if ((druckBeleg.BelegTyp != BelegTyp.Beistellanforderung || AbweichenderBestTermin) && ((int)drAnsicht & (int)ArtikelDruckAnsicht.Fälligkeitsdatum2) != 0 && apos.FälligkeitsDatumBestätigt != null
                                    || druckBeleg.BelegTyp == BelegTyp.Beistellanforderung && AbweichenderBestTermin && ((int)drAnsicht & (int)ArtikelDruckAnsicht.Fälligkeitsdatum) != 0 && apos.FälligkeitsDatumBestätigt != null)
                                {
                                    string bestätigterTermin;
                                    // Calendar-week formatting only applies with the
                                    // Fälligkeitsdatum flag outside offers and inquiries.
                                    // Otherwise it is a short date.
                                    if (((int)drAnsicht & (int)ArtikelDruckAnsicht.Fälligkeitsdatum) != 0 && beleg.BelegTyp != BelegTyp.Angebot && beleg.BelegTyp != BelegTyp.Anfrage)
                                        bestätigterTermin = GetDatumsString(apos.FälligkeitsDatumBestätigt.Datum, positionsdatumInKalenderwochenAnzeigen);
                                    else
                                        bestätigterTermin = apos.FälligkeitsDatumBestätigt.Datum.ToShortDateString();
                                    row[dcFälligkeitsdatum2] = "Rücksendetermin: ".Translate() + bestätigterTermin;
                                }
                                else if (druckBeleg.BelegTyp == BelegTyp.Anfrage && apos.PositionsTyp == PositionsTyp.Rücksendung && apos.FälligkeitsDatumBestätigt == null && apos.FälligkeitsDatum2 != null && ((int)drAnsicht & (int)ArtikelDruckAnsicht.Fälligkeitsdatum2) != 0)
                                {
                                    // Inquiries for returns without a confirmed date fall back to
                                    // FälligkeitsDatum2.
                                    row[dcFälligkeitsdatum2] = "Rücksendetermin: ".Translate() + GetDatumsString(apos.FälligkeitsDatum2.Datum, positionsdatumInKalenderwochenAnzeigen);
                                }
                            }
                            else
                            {
                                // Both checks read the field beleg, not druckBeleg.
                                var istAngebotOderAnfrage = beleg.BelegTyp == BelegTyp.Angebot || beleg.BelegTyp == BelegTyp.Anfrage;
                                var istAuftragOderBestellung = beleg.BelegTyp == BelegTyp.Auftrag || beleg.BelegTyp == BelegTyp.Bestellung;

                                if (BelegTypen.IstRechnungsbeleg(druckBeleg.BelegTyp) && ((int)drAnsicht & (int)ArtikelDruckAnsicht.Fälligkeitsdatum) != 0 && apos.FälligkeitsDatum != null)
                                {
                                    // The service date is only shown with AbweichendeLieferfrist.
                                    // Proforma and tender invoices need a predecessor that is not
                                    // a main document.
                                    if (AbweichendeLieferfrist && (!BelegTypen.IstProformarechnung(druckBeleg.BelegTyp) && !druckBeleg.IstGaebRechnung || apos.VorgängerPosition != null && !BelegTypen.IstHauptbeleg(apos.VorgängerPosition.Beleg.BelegTyp)))
                                    {
                                        var leistungsdatum = Artikel_aus_DB.LeistungsdatumNachPositionFiltern(apos);
                                        if (leistungsdatum != null)
                                            row[dcFälligkeitsdatum] = LieferfristLabel(druckBeleg.BelegTyp, apos) + GetDatumsString(leistungsdatum.Datum, positionsdatumInKalenderwochenAnzeigen);
                                    }
                                }
                                else if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Fälligkeitsdatum) && apos.FälligkeitsDatum != null && AbweichendeLieferfrist
                                         && (!istAuftragOderBestellung || !drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Fälligkeitsdatum2)))
                                {
                                    // Offers and inquiries never show this date as a calendar
                                    // week.
                                    row[dcFälligkeitsdatum] = LieferfristLabel(druckBeleg.BelegTyp, apos) + GetDatumsString(apos.FälligkeitsDatum.Datum, istAngebotOderAnfrage ? false : positionsdatumInKalenderwochenAnzeigen);
                                }

                                // The desired date with the label from Fälligkeitsdatum2Label,
                                // when deviating confirmed dates are to be printed.
                                if (AbweichenderBestTermin && apos.FälligkeitsDatum2 != null && drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Fälligkeitsdatum2))
                                    row[dcFälligkeitsdatum2] = Fälligkeitsdatum2Label(druckBeleg.BelegTyp, apos) + GetDatumsString(apos.FälligkeitsDatum2.Datum, positionsdatumInKalenderwochenAnzeigen);

                                // A confirmed delivery date replaces both date lines on orders and
                                // purchase orders.
                                if ((druckBeleg.BelegTyp == BelegTyp.Auftrag || druckBeleg.BelegTyp == BelegTyp.Bestellung) && !GaebModus && AbweichenderBestTermin && DruckeBestätigtenLiefertermin(druckBeleg, apos, AbweichenderBestTermin) && drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Fälligkeitsdatum2))
                                {
                                    // Cleared so that only the confirmed date line remains.
                                    row[dcFälligkeitsdatum] = "";
                                    row[dcFälligkeitsdatum2] = (apos.PositionsTyp == PositionsTyp.Rücksendung ? "Rücksendetermin: ".Translate() : "Bestätigter Liefertermin: ".Translate()) + GetDatumsString(apos.FälligkeitsDatumBestätigt.Datum, positionsdatumInKalenderwochenAnzeigen);
                                }
                                else if (druckBeleg.BelegTyp == BelegTyp.Angebot || druckBeleg.BelegTyp == BelegTyp.Anfrage)
                                {
                                    if (AbweichendeLieferfrist && ((int)drAnsicht & (int)ArtikelDruckAnsicht.Fälligkeitsdatum) != 0 && apos.FälligkeitsDatum != null)
                                        row[dcFälligkeitsdatum] = LieferfristLabel(druckBeleg.BelegTyp, apos) + GetDatumsString(apos.FälligkeitsDatum.Datum, false);

                                    // The null check reads ap, while the date is printed from
                                    // apos.
                                    if (AbweichenderBestTermin && ((int)drAnsicht & (int)ArtikelDruckAnsicht.Fälligkeitsdatum2) != 0 && ap.FälligkeitsDatum2 != null)
                                        row[dcFälligkeitsdatum2] = (apos.PositionsTyp == PositionsTyp.Beistellung ? "Erwarteter Eingang: ".Translate() : "gewünschter Liefertermin: ".Translate()) + GetDatumsString(apos.FälligkeitsDatum2.Datum, positionsdatumInKalenderwochenAnzeigen);
                                }

                                // LieferfristCheck is part of the first alternative, so offers and
                                // inquiries with both dates can print here without it.
                                if (AbweichendeLieferfrist && !AbweichenderBestTermin && ap.FälligkeitsDatum != null && ap.FälligkeitsDatumBestätigt == null && !LieferfristCheck()
                                    || istAngebotOderAnfrage && AbweichendeLieferfrist && !AbweichenderBestTermin && ap.FälligkeitsDatum != null && ap.FälligkeitsDatum2 != null)
                                {
                                    if (((int)drAnsicht & (int)ArtikelDruckAnsicht.Fälligkeitsdatum) != 0)
                                    {
                                        // Offers always print a plain date. Other types follow the
                                        // calendar-week setting.
                                        var lieferfrist = beleg.BelegTyp != BelegTyp.Angebot
                                            ? GetDatumsString(apos.FälligkeitsDatum.Datum, istAngebotOderAnfrage ? false : positionsdatumInKalenderwochenAnzeigen)
                                            : GetDatumsString(apos.FälligkeitsDatum.Datum, false);
                                        row[dcFälligkeitsdatum] = LieferfristLabel(druckBeleg.BelegTyp, apos) + lieferfrist;
                                    }
                                }

                                // Positions with a desired date but no confirmation can show the
                                // desired date when both date fields are still empty and both are
                                // enabled in the view.
                                var ohneBestätigung = apos.FälligkeitsDatumBestätigt == null && apos.FälligkeitsDatum != null
                                                      && (AbweichendeLieferfrist || istAuftragOderBestellung);
                                // Without AbweichenderBestTermin it applies only when no article
                                // of the document has a confirmed date.
                                var lieferterminNachtragen = ohneBestätigung
                                                             && (AbweichenderBestTermin || beleg.ArtikelPositionen.Where(x => x.Positionstyp == PositionsTyp.Artikel && x.FälligkeitsDatumBestätigt != null).Count() == 0)
                                                             && (istAngebotOderAnfrage || istAuftragOderBestellung);

                                // Only fills the due date when both date cells are still empty and
                                // both flags are on.
                                if (lieferterminNachtragen && string.IsNullOrEmpty(row[dcFälligkeitsdatum].ToString()) && string.IsNullOrEmpty(row[dcFälligkeitsdatum2].ToString()) && ((int)drAnsicht & (int)ArtikelDruckAnsicht.Fälligkeitsdatum) != 0 && ((int)drAnsicht & (int)ArtikelDruckAnsicht.Fälligkeitsdatum2) != 0)
                                {
                                    row[dcFälligkeitsdatum] = LieferfristLabel(druckBeleg.BelegTyp, apos) + GetDatumsString(apos.FälligkeitsDatum.Datum, istAngebotOderAnfrage ? false : positionsdatumInKalenderwochenAnzeigen);
                                }
                                else if (istAngebotOderAnfrage && AbweichendeLieferfrist && ((int)drAnsicht & (int)ArtikelDruckAnsicht.Fälligkeitsdatum) != 0)
                                {
                                    // Offers and inquiries otherwise reprint the due date as a
                                    // plain date.
                                    row[dcFälligkeitsdatum] = LieferfristLabel(druckBeleg.BelegTyp, apos) + GetDatumsString(apos.FälligkeitsDatum.Datum, false);
                                }
                            }

                            // The order number is stored as a labelled text and separately for its
                            // barcode.
                            if (((int)drAnsicht & (int)ArtikelDruckAnsicht.Bestellnummer) != 0 && ap.Bestellnummer != "")
                            {
                                row[dcBestellnummer] = "Bestellnummer Art.: {0}".Translate(ap.Bestellnummer);
                                row[dcBestellnummer4BC] = ap.Bestellnummer;
                            }

                            // The label is the document-type-specific name of the view flag,
                            // followed by the partner's string form.
                            if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.ZugeordneterGeschäftspartner) && ap.ZugeordneterGeschäftspartner != null)
                                row[dcZugeordneterGP] = ArtikelDruckAnsicht.ZugeordneterGeschäftspartner.BelegSpezifischeBezeichnung(druckBeleg.BelegTyp) + ": " + ap.ZugeordneterGeschäftspartner.ToString();

                            if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Zeichnungsnummer))
                            {
                                if (ap.Zeichnungsnummer != "")
                                    row[dcZeichnungsnummer4BC] = ap.Zeichnungsnummer;

                                var zeichnung = "";
                                if (ap.Zeichnungsnummer != "")
                                    zeichnung += "Zeichnungsnummer: {0}".Translate(ap.Zeichnungsnummer);
                                if (ap.Version != "")
                                    zeichnung += "\t\tVersion: {0}".Translate(ap.Version);
                                // Trim removes the leading tabs when only a version is present.
                                row[dcZeichnungsnummer] = zeichnung.Trim();
                            }

                            // Address, shipping and delivery terms print only when the delivery
                            // address differs from the one of the previous article.
                            if (letzteLieferanschrift == null || !ap.Lieferanschrift.IstGleich(letzteLieferanschrift))
                            {
                                // With several delivery addresses, each change of address prints
                                // it on the article where the change happens.
                                if (((int)drAnsicht & (int)ArtikelDruckAnsicht.Lieferanschrift) != 0 && mehrereLieferanschriftenvorhanden)
                                {
                                    row[dcAnschriftTyp] = ArtikelDruckAnsicht.Lieferanschrift.BelegSpezifischeBezeichnung(druckBeleg.BelegTyp) + ":";
                                    row[dcLieferanschrift] = LieferanschriftString(ap.Lieferanschrift);
                                    if (separaterAnsprechpartner)
                                        row[dcAnsprechpartner] = ap.Lieferanschrift.AnsprechpartnerName;
                                }
                            }

                            // Same change check as above, but for the shipping block under the
                            // Versand flag.
                            if (letzteLieferanschrift == null || !ap.Lieferanschrift.IstGleich(letzteLieferanschrift))
                            {
                                if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Versand))
                                {
                                    bool sprachtextGefunden;
                                    if (ap.Lieferanschrift.Transportart != null)
                                    {
                                        // The transport type text is fetched in the delivery
                                        // contact's language. When it is empty after RTF removal,
                                        // the plain designation is used.
                                        var transportartText = Belege.SprachTextHolen(ap.Lieferanschrift.Transportart.MehrsprachenText, sprachID, ap.Lieferanschrift.Ansprechpartner != null ? ap.Lieferanschrift.Ansprechpartner.Sprachkürzeliso : "", ap.Lieferanschrift.Ansprechpartner != null ? ap.Lieferanschrift.Ansprechpartner.Sprachkürzelcsv : "", out sprachtextGefunden);
                                        row[dcTransportart] = RichTextConverter.ConvertRtfToText(transportartText) == "" ? ap.Lieferanschrift.Transportart.Bezeichnung : RichTextConverter.ConvertRtfToText(transportartText);
                                        row[dcTransportdienst] = ap.Lieferanschrift.Transportart == null ? "" : ap.Lieferanschrift.Transportart.Transportdienst.Bezeichnung;
                                    }
                                    else
                                    {
                                        row[dcTransportart] = "";
                                        row[dcTransportdienst] = "";
                                    }

                                    // Without a recipient language the plain shipping info is
                                    // used, otherwise the language version.
                                    row[dcVersandinfo] = empfängerSprache == null ? ap.Lieferanschrift.VersandInfo : ap.Lieferanschrift.VersandInfoBeleg(empfängerSpracheIsoCode);

                                    if (ap.Lieferanschrift.Lieferbedingung == null)
                                    {
                                        row[dcLieferbedingung] = "";
                                    }
                                    else
                                    {
                                        // Delivery terms use the same language lookup, with the
                                        // description as fallback.
                                        var lieferbedingungText = Belege.SprachTextHolen(ap.Lieferanschrift.Lieferbedingung.MehrsprachenText, sprachID, ap.Lieferanschrift.Ansprechpartner != null ? ap.Lieferanschrift.Ansprechpartner.Sprachkürzeliso : "", ap.Lieferanschrift.Ansprechpartner != null ? ap.Lieferanschrift.Ansprechpartner.Sprachkürzelcsv : "", out sprachtextGefunden);
                                        row[dcLieferbedingung] = RichTextConverter.ConvertRtfToText(lieferbedingungText) == "" ? ap.Lieferanschrift.Lieferbedingung.Beschreibung : RichTextConverter.ConvertRtfToText(lieferbedingungText);
                                    }

                                    // Transport insurance and parcel number are printed together
                                    // with the rest of the shipping block.
                                    row[dcTransportversicherung] = ap.Lieferanschrift.TransportversicherungBeleg(empfängerSpracheIsoCode);
                                    row[dcPaketnummer] = ap.Lieferanschrift.PaketNummer;
                                }
                            }

                            // Updated for every article, whether or not anything was printed, so
                            // the next article compares against this one.
                            letzteLieferanschrift = ap.Lieferanschrift;

                            // The heading of the alternative group marks alternative positions.
                            if (ap.AlternativPosition != AlternativPosition.Normal)
                                row[dcAlternativ] = ap.AlternativPosition.Überschrift;

                            // Object and project names print only on a change compared with the
                            // previous article. When there is no project, the object name moves up
                            // into the project field.
                            if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Objekt) && ap.BestellungsPosition.Beleg.ObjektBezeichnung != "" && ap.BestellungsPosition.Beleg.ObjektBezeichnung != lastAa)
                            {
                                // The object name comes from the order position's document.
                                row[dcObjekt] = "Objekt: {0}".Translate(ap.BestellungsPosition.Beleg.ObjektBezeichnung);
                                lastAa = ap.BestellungsPosition.Beleg.ObjektBezeichnung;
                            }

                            if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Projekt) && ap.Projekt != null)
                            {
                                bool sprachtextGefunden;
                                var projektText = Belege.SprachTextHolen(ap.Projekt.BezeichnungSprachText, sprachID, ap.Lieferanschrift.Ansprechpartner?.Sprachkürzeliso ?? "", ap.Lieferanschrift.Ansprechpartner?.Sprachkürzelcsv ?? "", out sprachtextGefunden);
                                if (projektText != null)
                                {
                                    // The plain text of the language version is compared with the
                                    // last printed project name.
                                    if (!RichTextConverter.ConvertRtfToText(projektText).Equals(lastAk))
                                    {
                                        row[dcProjekt] = "Projekt: {0}".Translate(RichTextConverter.ConvertRtfToText(projektText));
                                        lastAk = RichTextConverter.ConvertRtfToText(projektText);
                                    }
                                }
                                else if (ap.Projekt.Bezeichnung != lastAk)
                                {
                                    row[dcProjekt] = "Projekt: {0}".Translate(ap.Projekt.Bezeichnung);
                                    lastAk = ap.Projekt.Bezeichnung;
                                }
                                // The project number is written on every article with a project,
                                // not only when it changes.
                                row[dcProjektNR] = ap.Projekt.Nummer;
                                // Tells the document header to show project data.
                                druckProjektElementsInBelegKopf = true;
                            }

                            if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Angebotsnummer))
                            {
                                // Offer numbers are only looked up for orders, purchase orders and
                                // call-off contracts of both kinds.
                                if (ap.Beleg.BelegTyp == BelegTyp.Bestellung || ap.Beleg.BelegTyp == BelegTyp.EinkaufAbrufvertrag || ap.Beleg.BelegTyp == BelegTyp.Auftrag || ap.Beleg.BelegTyp == BelegTyp.Abrufvertrag)
                                {
                                    string angebotNummer = null;
                                    // Without a predecessor, the number comes from an external
                                    // service or a calculation article.
                                    if (ap.VorgängerPosition == null && ap.ConstraintFremdleistungID() > 0)
                                        angebotNummer = GetFAAngebotNummer(ap);
                                    else if (ap.VorgängerPosition == null && ap.PositionsTyp == PositionsTyp.Kalkulationsartikel)
                                        angebotNummer = GetKAAngebotNummer(ap);

                                    if (ap.VorgängerPosition != null)
                                    {
                                        // With a predecessor, the main document's reference number
                                        // is printed as the offer.
                                        var hauptBelegNummer2 = GetHauptBelegBelegnummer2(ap);
                                        if (!string.IsNullOrEmpty(hauptBelegNummer2))
                                            row[dcAngebotsnummer] = "Angebot: {0}".Translate(hauptBelegNummer2);
                                    }
                                    else if (!string.IsNullOrEmpty(angebotNummer))
                                    {
                                        row[dcAngebotsnummer] = "Angebot: {0}".Translate(angebotNummer);
                                    }
                                }
                            }

                            if (row[dcProjekt].Equals("") && !row[dcObjekt].Equals(""))
                            {
                                row[dcProjekt] = row[dcObjekt];
                                row[dcObjekt] = "";
                            }

                            if (ap.PositionsTyp == PositionsTyp.Beistellung || ap.PositionsTyp == PositionsTyp.Rücksendung)
                            {
                                // Provision documents themselves do not get the prefix.
                                if (druckBeleg.BelegTyp != BelegTyp.Einlagerung && druckBeleg.BelegTyp != BelegTyp.Beistellrückschein && druckBeleg.BelegTyp != BelegTyp.Beistellschein && druckBeleg.BelegTyp != BelegTyp.Beistellanforderung)
                                    row[dcBez1] = "BEISTELLUNG: ".Translate() + row[dcBez1]?.ToString();

                                // DBNull clears the prices set above, so returns and provisions
                                // print without amounts.
                                row[dcEinzelpreis] = DBNull.Value;
                                row[dcVerkaufspreis] = DBNull.Value;
                                row[dcEinzelpreisPro] = DBNull.Value;
                                row[dcGesamtpreis] = DBNull.Value;
                                row[dcRabatt] = DBNull.Value;
                            }
                        }

                        // Text positions clear the sub-total link and replace page breaks with an
                        // empty description.
                        var textPos = pos as ITextPosition;
                        if (textPos != null)
                        {
                            // Text positions use their own view flags for the source lines and
                            // grouping below.
                            drAnsicht = textPos.ArtikelDruckAnsicht;
                            row[dcXTeilsumme] = 0;
                            // Page breaks print no description, other texts their Bezeichnung.
                            row[dcBez1] = textPos.FormatPositionsTyp == FormatPositionsTyp.Seitenumbruch ? "" : textPos.Bezeichnung;
                            if (textPos.FormatPositionsTyp == null)
                                row[dcFormatPositionsTyp] = "";
                            else if (textPos.FormatPositionsTyp == FormatPositionsTyp.Linie)
                                row[dcFormatPositionsTyp] = textPos.FormatPositionsTyp.KurzBez + textPos.FormatLiniePositionsTyp.KurzBez;
                            else
                                row[dcFormatPositionsTyp] = textPos.FormatPositionsTyp.KurzBez;

                            // With tender history on, non-priority texts move one number down,
                            // unless a closing remark comes after them.
                            if (((int)belegDruckeinstellungen & (int)BelegDruckeinstellungen.GAEB_Historie) != 0 && !textPos.isDruckPrioText())
                            {
                                // For example, a text at position 4 prints as 5 when there is no
                                // closing remark, or when the closing remark comes before it.
                                if (!positionen.ToList().Any(p => (p is ITextPosition) && ((p as ITextPosition).FormatPositionsTyp == FormatPositionsTyp.Schlussbemerkung)))
                                    row[dcPos] = pos.BelegPosition + 1;
                                else if (positionen.FindIndex(x => (x is ITextPosition) && ((x as ITextPosition).FormatPositionsTyp == FormatPositionsTyp.Schlussbemerkung)) < positionen.IndexOf(textPos))
                                    row[dcPos] = pos.BelegPosition + 1;
                            }

                            var textRtf = textPos.Rtf?.Replace("\\ulwave", "") ?? string.Empty;
                            // An empty text becomes an empty RTF document, so the report always
                            // gets RTF.
                            row[dcText1] = textPos.Text == "" ? RichTextConverter.ConvertTextToRtf("", null) : RichTextConverter.BulletKorrektur(textRtf);

                            // The alternative number is only shown when the Text_Ohne_Position
                            // setting is off.
                            if (!string.IsNullOrEmpty(textPos.BelegPositionsNummerAlternativ) && !belegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.Text_Ohne_Position))
                                row[dcPositionsanzeige] = textPos.BelegPositionsNummerAlternativ;
                        }

                        // Zero means no source was found. IsValidID then suppresses the source
                        // line.
                        var quellBelegID = 0;
                        var quellBelegTyp = 0;
                        if (apos != null)
                        {
                            if (apos.VorgängerPosition != null)
                            {
                                // The source document skips picking and storage slips so the
                                // report points at the business document behind them. Orders are
                                // used as they are.
                                if (apos.VorgängerPosition.Beleg.BelegTyp != BelegTyp.Auftrag && apos.VorgängerPosition.VorgängerPosition != null)
                                {
                                    if (BelegTypen.IstRüstbeleg(apos.VorgängerPosition.Beleg.BelegTyp) || BelegTypen.IstEinlagerungsbeleg(apos.VorgängerPosition.Beleg.BelegTyp))
                                    {
                                        if (BelegTypen.IstRüstbeleg(apos.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp) || BelegTypen.IstEinlagerungsbeleg(apos.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp) && apos.VorgängerPosition.VorgängerPosition.VorgängerPosition != null)
                                        {
                                            // With two slips in a row, the document three levels
                                            // back is the source.
                                            quellBelegID = apos.VorgängerPosition.VorgängerPosition.VorgängerPosition.Beleg.ID;
                                            quellBelegTyp = (int)apos.VorgängerPosition.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp;
                                        }
                                        else
                                        {
                                            quellBelegID = apos.VorgängerPosition.VorgängerPosition.Beleg.ID;
                                            quellBelegTyp = (int)apos.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp;
                                        }
                                    }
                                    else
                                    {
                                        // Other predecessor types are used directly.
                                        quellBelegID = apos.VorgängerPosition.Beleg.ID;
                                        quellBelegTyp = (int)apos.VorgängerPosition.Beleg.BelegTyp;
                                    }
                                }
                                else
                                {
                                    quellBelegID = apos.VorgängerPosition.Beleg.ID;
                                    quellBelegTyp = (int)apos.VorgängerPosition.Beleg.BelegTyp;
                                }
                            }
                            else if (quellBelegID == 0 && !string.IsNullOrEmpty(apos.QuellBelegIdOhneQuellbeleg) && apos.VorgängerPosition == null)
                            {
                                int quellBelegIdOhneQuellbeleg;
                                // The manual source ID is stored as text. Only an inquiry is
                                // accepted as the source.
                                if (int.TryParse(apos.QuellBelegIdOhneQuellbeleg, out quellBelegIdOhneQuellbeleg))
                                {
                                    var bt = DbConnection.Current.getScalar($"SELECT BelegTyp FROM einkaufbeleg WHERE BelegID={quellBelegIdOhneQuellbeleg}");
                                    if (bt != null && Convert.ToInt32(bt) == (int)BelegTyp.Anfrage)
                                    {
                                        quellBelegID = quellBelegIdOhneQuellbeleg;
                                        quellBelegTyp = Convert.ToInt32(bt);
                                    }
                                }
                            }
                            else
                            {
                                // Without a predecessor or manual source, the order position's
                                // document is the source.
                                quellBelegID = apos.BestellungsPosition.Beleg.ID;
                                quellBelegTyp = (int)apos.BestellungsPosition.Beleg.BelegTyp;
                            }
                        }
                        else if (pos is ITextPosition)
                        {
                            // Here the text position is cast to BestellungTextPosition without a
                            // check.
                            var fto = pos as BestellungTextPosition;
                            // fp and fto are the same reference.
                            var fp = fto;

                            // quellBelegID is still zero here, so any non-zero source triggers the
                            // type lookup.
                            if (fp.QuellBelegID != quellBelegID)
                            {
                                var bt = cn.getScalar($@"SELECT BelegTyp FROM einkaufbeleg WHERE BelegID={fp.QuellBelegID}");
                                quellBelegID = fp.QuellBelegID;
                                quellBelegTyp = Convert.ToInt32(bt);
                            }

                            // On delivery notes a source that is not an order is replaced by a
                            // source found through the order's text positions.
                            if (BelegTypen.IstLieferschein(fto.Beleg.BelegTyp))
                            {
                                var reqPosID = cn.getScalar($@"SELECT BelegTyp FROM einkaufbeleg WHERE BelegID={quellBelegID}");
                                if (reqPosID != null && Convert.ToInt32(reqPosID) != (int)BelegTyp.Auftrag)
                                {
                                    // Takes the first source ID recorded on the text positions of
                                    // the order.
                                    var bpaID = cn.getScalar($@"SELECT QuellbelegID FROM bestellungtextpositionen WHERE BestellungID={fp.QuellBelegID} AND QuellbelegID IS NOT NULL LIMIT 1");
                                    if (reqPosID != null)
                                    {
                                        quellBelegID = Convert.ToInt32(bpaID);
                                        quellBelegTyp = Convert.ToInt32(reqPosID);
                                    }
                                }
                            }
                        }

                        var belegInfo = (DruckBelegInfo)null;
                        // Header data of source documents is read once and then cached. An ID with
                        // no matching row gives an empty info object.
                        if (!lieferscheine.ContainsKey(quellBelegID))
                        {
                            // An empty info object is cached when no row is found.
                            belegInfo = new DruckBelegInfo();

                            var query = new SelectQuery();
                            query.From(Tables.Einkaufbeleg);
                            query.Select(Tables.Einkaufbeleg.BelegTyp, Tables.Einkaufbeleg.BelegNummer, Tables.Einkaufbeleg.BelegNummer2, Tables.Einkaufbeleg.dateAusgang, Tables.Einkaufbeleg.dateFaellig);
                            query.Where(Tables.Einkaufbeleg.BelegID == quellBelegID);

                            using (var reader = cn.getResultReaderEx(query.QueryString))
                            {
                                // Only the first row is read. The ID is the key, so at most one
                                // row is expected.
                                if (reader.Read())
                                {
                                    belegInfo.Belegnummer = reader.GetInt64(Tables.Einkaufbeleg.BelegNummer.ColumnName);
                                    belegInfo.Belegnummer2 = reader.GetString(Tables.Einkaufbeleg.BelegNummer2.ColumnName);
                                    belegInfo.Belegdatum = reader.GetZephirDate(Tables.Einkaufbeleg.dateAusgang.ColumnName);
                                    belegInfo.Faelligkeitsdatum = reader.GetZephirDate(Tables.Einkaufbeleg.dateFaellig.ColumnName);
                                    belegInfo.BelegTyp = (BelegTyp)reader.GetInt32(Tables.Einkaufbeleg.BelegTyp.ColumnName);
                                }
                            }

                            // Cached under the source ID. Proforma lookups below share the same
                            // dictionary.
                            lieferscheine.Add(quellBelegID, belegInfo);
                        }
                        else
                        {
                            belegInfo = lieferscheine[quellBelegID];
                        }

                        // The customer reference is the order document's BelegNummer2. Text
                        // positions have none.
                        var vpSnummer = apos != null ? apos.BestellungsPosition.Beleg.BelegNummer2 : "";

                        if (((int)drAnsicht & (int)ArtikelDruckAnsicht.Kundenposition) != 0 && !string.IsNullOrEmpty(vpSnummer))
                        {
                            // Purchase documents say "Ihr Angebot Nr." for purchase orders and
                            // "Ihre Referenz" otherwise. Sales documents say "Ihre Anfrage" for
                            // offers, "Ihre Bestellung" for orders and "Ihr Beleg" otherwise.
                            var belegTextUndReferenz = ((!BelegTypen.IstVerkaufbeleg(druckBeleg.BelegTyp)) ? ((druckBeleg.BelegTyp == BelegTyp.Bestellung) ? "Ihr Angebot Nr." : "Ihre Referenz") : (druckBeleg.BelegTyp == BelegTyp.Angebot) ? "Ihre Anfrage" : (druckBeleg.BelegTyp == BelegTyp.Auftrag) ? "Ihre Bestellung" : "Ihr Beleg").Translate() + ": " + vpSnummer;

                            // The customer reference prints only on a change. Hidden zero-price
                            // positions do not update the last-printed value, so the next visible
                            // one repeats it.
                            if (belegTextUndReferenz != lastSl)
                            {
                                // lastSl stores the text with the position appended, while the
                                // comparison uses the text without it. When customer position
                                // numbers are set, the line therefore prints on every position.
                                if (apos != null && apos.KundenPositionsNummer != "")
                                    belegTextUndReferenz += ", Ihre Position: ".Translate() + apos.KundenPositionsNummer;

                                row[dcKundenposition] = belegTextUndReferenz;
                                // The raw reference also goes into its barcode columns.
                                row[dcBelegnummer2_4BC] = vpSnummer;
                                row[dcBelegnummer2_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(vpSnummer, false, labelSize);

                                if (((int)drAnsicht & (int)ArtikelDruckAnsicht.DruckUnterdrücken) == 0 || (apos != null && apos.GesamtPreis != 0))
                                {
                                    lastSl = belegTextUndReferenz;
                                }
                                else
                                {
                                    lastSl = null;
                                }
                            }
                        }

                        // Without an order reference, the printed document's own BelegNummer2
                        // fills the barcode columns.
                        if (((int)drAnsicht & (int)ArtikelDruckAnsicht.Kundenposition) != 0 && string.IsNullOrEmpty(vpSnummer) && !string.IsNullOrEmpty(beleg.BelegNummer2))
                        {
                            row[dcBelegnummer2_4BC] = beleg.BelegNummer2;
                            row[dcBelegnummer2_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(beleg.BelegNummer2, false, labelSize);
                        }

                        // The source line prints only on a change of source, never for the
                        // document itself and never for the same document type.
                        if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.QuellzeileBD) && DatensatzToolkit.IsValidID(quellBelegID) && quellBelegTyp != (int)druckBeleg.BelegTyp && quellBelegID != lastLS && quellBelegID != druckBeleg.ID)
                        {
                            // A manually set main-document source prints as a quote line, using
                            // the source's BelegNummer2.
                            if (apos != null && !string.IsNullOrEmpty(ap.QuellBelegIdOhneQuellbeleg) && BelegTypen.IstHauptbeleg(belegInfo.BelegTyp) && ap.VorgängerPosition == null)
                            {
                                if (!string.IsNullOrEmpty(belegInfo.Belegnummer2))
                                {
                                    row[dcQuellzeile] = "Laut Angebot Nummer {0}".Translate(belegInfo.Belegnummer2);
                                }
                            }
                            else
                            {
                                bool druckeLieferterminQuellzeile = (drAnsicht & ArtikelDruckAnsicht.QuellzeileLT) != 0;
                                // The document title comes from FindeOptionaleBelegbezeichnung for
                                // the source type.
                                row[dcQuellzeile] = "Laut {0} Nummer {1} vom {2}".Translate(FindeOptionaleBelegbezeichnung(belegInfo.BelegTyp, true), belegInfo.Belegnummer, (druckBeleg.BelegTyp == BelegTyp.Ausgangsrechnung && druckeLieferterminQuellzeile ? belegInfo.Faelligkeitsdatum : belegInfo.Belegdatum).Datum.ToShortDateString());
                            }
                            // Hidden zero-price positions reset lastLS, so the next visible
                            // position repeats the source line.
                            if (((int)drAnsicht & (int)ArtikelDruckAnsicht.DruckUnterdrücken) == 0 || (apos != null && apos.GesamtPreis != 0))
                            {
                                lastLS = quellBelegID;
                            }
                            else
                            {
                                lastLS = 0;
                            }
                        }
                        // Articles without a predecessor can still reference a quote of a
                        // calculation article or external service.
                        if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.QuellzeileBD) && ap != null && (quellBelegTyp == (int)druckBeleg.BelegTyp && ap.VorgängerPosition == null) && string.IsNullOrEmpty(row[dcQuellzeile].ToString()))
                        {
                            // Tracks whether the calculation article branch already wrote a line,
                            // so the external service lookup does not overwrite it.
                            var quellzeileGesetzt = false;
                            if (ap.PositionsTyp == PositionsTyp.Kalkulationsartikel)
                            {
                                // Calculation articles print their offer number only on purchase
                                // orders.
                                string kAngNr = GetKAAngebotNummer(ap);
                                if (kAngNr != null && !String.IsNullOrEmpty(kAngNr) &&
                                    beleg.BelegTyp == BelegTyp.Bestellung)
                                {
                                    row[dcQuellzeile] = "Laut Angebot Nummer {0}".Translate(kAngNr);
                                    quellzeileGesetzt = true;
                                }
                            }
                            // External services use GetFAAngebotNummer when no line was written
                            // yet.
                            if (!quellzeileGesetzt && ap.ConstraintFremdleistungID() > 0)
                            {
                                var fAngNr = GetFAAngebotNummer(ap);
                                if (fAngNr != null && !String.IsNullOrEmpty(fAngNr))
                                {
                                    row[dcQuellzeile] = "Laut Angebot Nummer {0}".Translate(fAngNr);
                                }
                            }
                        }

                        // The order document of a follow-up position. Zero otherwise, which
                        // IsValidID rejects.
                        var proformaBelegID = pos is FolgeArtikelPosition && ((FolgeArtikelPosition)pos).BestellungsPosition != null ? ((FolgeArtikelPosition)pos).BestellungsPosition.BelegID : 0;

                        if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.Proformabezug) && DatensatzToolkit.IsValidID(proformaBelegID) && quellBelegTyp != (int)druckBeleg.BelegTyp)
                        {
                            DruckBelegInfo proformaBelegInfo = null;
                            // The order's header goes into the same cache as the source documents.
                            if (!lieferscheine.ContainsKey(proformaBelegID))
                            {
                                proformaBelegInfo = new DruckBelegInfo();

                                var query = new SelectQuery();
                                query.From(Tables.Einkaufbeleg);
                                query.Select(Tables.Einkaufbeleg.BelegTyp, Tables.Einkaufbeleg.BelegNummer, Tables.Einkaufbeleg.BelegNummer2, Tables.Einkaufbeleg.dateAusgang, Tables.Einkaufbeleg.dateFaellig);
                                query.Where(Tables.Einkaufbeleg.BelegID == proformaBelegID);

                                using (var reader = cn.getResultReaderEx(query.QueryString))
                                {
                                    if (reader.Read())
                                    {
                                        proformaBelegInfo.Belegnummer = reader.GetInt64(Tables.Einkaufbeleg.BelegNummer.ColumnName);
                                        proformaBelegInfo.Belegnummer2 = reader.GetString(Tables.Einkaufbeleg.BelegNummer2.ColumnName);
                                        proformaBelegInfo.Belegdatum = reader.GetZephirDate(Tables.Einkaufbeleg.dateAusgang.ColumnName);
                                        proformaBelegInfo.Faelligkeitsdatum = reader.GetZephirDate(Tables.Einkaufbeleg.dateFaellig.ColumnName);
                                        proformaBelegInfo.BelegTyp = (BelegTyp)reader.GetInt32(Tables.Einkaufbeleg.BelegTyp.ColumnName);
                                    }
                                }

                                lieferscheine.Add(proformaBelegID, proformaBelegInfo);
                            }
                            else
                                proformaBelegInfo = lieferscheine[proformaBelegID];

                            DruckBelegInfo proformarechnung = null;
                            // Looks up the prepayment invoice for the order. It is stored under
                            // quellBelegID but looked up under proformaBelegID, so a later
                            // position with the same order runs the query again.
                            if (!proformaRechnungen.ContainsKey(proformaBelegID))
                            {
                                proformarechnung = new DruckBelegInfo();
                                // Finds prepayment invoices and credits through the positions that
                                // point at the order's positions.
                                string query = "SELECT b.BelegNummer, b.dateAusgang, b.fpProformarechnungsbetrag,  if(w.aWKZ = '', w.aKuerzel,w.aWKZ)AS Waehrung FROM einkaufbeleg b JOIN waehrung w ON w.WaehrungID = b.WaehrungID JOIN einkaufartikelpositionen p ON p.BelegID=b.BelegID JOIN bestellungartikelpositionen bap ON bap.BestellungArtikelPositionenID=p.BestellungArtikelPositionenID"
                                    + $" WHERE b.BelegTyp IN ({(int)BelegTyp.ProformarechnungVK}, {(int)BelegTyp.Proformagutschrift}) AND bap.BestellungID IN({proformaBelegID})";

                                using (var pfreader = cn.getResultReaderEx(query))
                                {
                                    if (pfreader.Read())
                                    {
                                        // Only the first matching prepayment document is read.
                                        proformarechnung.Belegnummer = pfreader.GetInt32("BelegNummer");
                                        proformarechnung.Proformabetrag = pfreader.GetDecimal("fpProformarechnungsbetrag");
                                        proformarechnung.Belegdatum = pfreader.GetZephirDate("dateAusgang");
                                        // The type is set from the printed document's side, not
                                        // read from the row. A miss leaves the info object at its
                                        // default type.
                                        proformarechnung.BelegTyp = (druckBeleg.BelegTyp.IstEinkaufbeleg() ? BelegTyp.Proformagutschrift : BelegTyp.ProformarechnungVK);
                                        proformarechnung.WährungKurzbezeichnung = pfreader.GetString("Waehrung");
                                    }
                                }

                                if (!proformaRechnungen.ContainsKey(quellBelegID))
                                {
                                    // Added under quellBelegID, and only if that key is still
                                    // free.
                                    proformaRechnungen.Add(quellBelegID, proformarechnung);
                                }
                            }
                            else if (proformaRechnungen.ContainsKey(proformaBelegID))
                            {
                                // This branch is reached only if the order ID is already a key in
                                // proformaRechnungen.
                                proformarechnung = proformaRechnungen[proformaBelegID];
                            }

                            // The prepayment note is skipped when no prepayment document was found
                            // (type Undefiniert) and when the order is the same as the previous
                            // one.
                            if (proformarechnung.BelegTyp != BelegTyp.Unknown && proformaBelegID != lastRef && proformaBelegID != druckBeleg.ID)
                            {
                                // The arguments are the title of the prepayment type, its number,
                                // date, amount and currency.
                                row[dcProformabezug] = "entsprechend {0} Nummer {1} vom {2} bereits {3}{4} angezahlt"
                                    .Translate(GetBelegBezeichnung(false, empfängerSprache.BezeichnungDeutsch, proformarechnung.BelegTyp, false),
                                    proformarechnung.Belegnummer,
                                    proformarechnung.Belegdatum.Datum.ToShortDateString(),
                                    proformarechnung.Proformabetrag,
                                    proformarechnung.WährungKurzbezeichnung);

                                // Hidden zero-price positions reset lastRef, so the next visible
                                // position repeats the note.
                                if (((int)drAnsicht & (int)ArtikelDruckAnsicht.DruckUnterdrücken) == 0 || (ap != null && ap.GesamtPreis != 0))
                                {
                                    lastRef = proformaBelegID;
                                }
                                else
                                {
                                    lastRef = 0;
                                }
                            }
                        }

                        // The keep-together flag lets the report avoid splitting the row across
                        // pages.
                        row[dcZuammenhalten] = (drAnsicht & ArtikelDruckAnsicht.Zusammenhalten) != 0;

                        if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.PositionsgewichtEinzel) && ap != null)
                        {
                            // A stored weight of zero counts as unset, and the weight is then
                            // calculated for one unit or for the quantity.
                            if (ap.GewichtEinzel != null && ap.GewichtEinzel.Wert != 0)
                            {
                                // A stored weight is used as it is, with its unit when one is set.
                                row[dcEinzelgewicht] = ap.GewichtEinzel.Wert;
                                if (ap.GewichtEinzel.AktEinheit != null)
                                    row[dcGewichtEinheit] = ap.GewichtEinzel.AktEinheit.ToString();
                            }
                            else
                            {
                                // Calculated for quantity one.
                                var gew = Belege.PositionsGewichtBerechnen(ap, ap.Beleg, decimal.One);

                                row[dcEinzelgewicht] = gew.Wert;
                                if (gew.AktEinheit != null)
                                    row[dcGewichtEinheit] = gew.AktEinheit.ToString();
                            }
                        }

                        if (drAnsicht.IsFlagSet(ArtikelDruckAnsicht.PositionsgewichtGesamt) && ap != null)
                        {
                            if (ap.GewichtGesamt != null && ap.GewichtGesamt.Wert != 0)
                            {
                                row[dcGesamtgewicht] = ap.GewichtGesamt.Wert;
                                if (ap.GewichtGesamt.AktEinheit != null)
                                    row[dcGewichtEinheit] = ap.GewichtGesamt.AktEinheit.ToString();
                            }
                            else
                            {
                                // Calculated for the full position quantity.
                                var gew = Belege.PositionsGewichtBerechnen(ap, ap.Beleg, ap.Menge);

                                row[dcGesamtgewicht] = gew.Wert;
                                if (gew.AktEinheit != null)
                                    row[dcGewichtEinheit] = gew.AktEinheit.ToString();
                            }
                        }

                        // Hidden positions still print when they carry a price, or when printing
                        // hidden articles is on.
                        if (((int)drAnsicht & (int)ArtikelDruckAnsicht.DruckUnterdrücken) == 0 || ((((ap != null && ap.GesamtPreis != 0)) || (((int)drAnsicht & (int)ArtikelDruckAnsicht.DruckUnterdrücken) != 0 && ((int)belegDruckeinstellungen & (int)BelegDruckeinstellungen.Drucke_Unterdrückte_Artikel) != 0 && (ap != null)))))
                            dt.Rows.Add(row);
                        // Written after the row is added, which works because DataRow holds a
                        // reference. Abschlag is the percentage of the main document quantity: for
                        // example 25 of 100 gives 25.00%. A PosMengeImHB of zero throws here.
                        if (GaebModus && druckBeleg.TypSchlüssel != TypSchlüssel.Ausgang && !((pos) is ITextPosition))
                            row[dcFormatPositionsTyp] = string.Format(magicPrefix1 + "Abschlag".Translate() + ": {0:N2}%  /  " + "Hauptbelegmenge".Translate() + ": {1:N2}  /  " + "Gesamtpreis".Translate() + ": {2:N2}", (ap.Menge * 100) / ap.PosMengeImHB, ap.PosMengeImHB, druckBeleg.BW_zu_GUI((ap.EinzelPreis * ap.PosMengeImHB), npreis));
                        if (GaebModus && ap != null && (belegDruckeinstellungen & BelegDruckeinstellungen.GAEB_Historie) != 0)
                        {
                            // rLn ends as the follow-up document just before the printed one, and
                            // rAkN as the printed document when it is found in the list.
                            var rLn = 0;
                            var rAkN = 0;
                            bool bVA_nvcK = false;
                            // vorgängerBelegID is a class field that names the start of the
                            // follow-up chain.
                            foreach (IList rec in DbConnection.Current.getmore(BelegSuche.FolgeBelegeQuery(vorgängerBelegID, true)))
                            {
                                if ((rLn != 0 && ((int)rec[32] == beleg.ID)))
                                {
                                    rAkN = (int)rec[32];
                                    break;
                                }
                                // Goes through the follow-up documents and keeps the one that
                                // comes just before this document. The check below tests whether
                                // that one and this document have type keys 1 and 3. In that case
                                // no cancellation history is printed.
                                rLn = (int)rec[32];
                            }
                            bVA_nvcK = DbTools.ToNullsafeInt(cn.getScalar($"SELECT eTypSchluessel FROM einkaufbeleg WHERE BelegID={rLn}")) == 1 && DbTools.ToNullsafeInt(cn.getScalar($"SELECT eTypSchluessel FROM einkaufbeleg WHERE BelegID={rAkN}")) == 3;

                            // The condition is true unless GAEB_Kumuliert_Splittung is set without
                            // GAEB_Kumuliert, so only that combination skips the history.
                            if ((belegDruckeinstellungen & BelegDruckeinstellungen.GAEB_Kumuliert) != 0 || ((belegDruckeinstellungen & BelegDruckeinstellungen.GAEB_Kumuliert) == 0 && (belegDruckeinstellungen & BelegDruckeinstellungen.GAEB_Kumuliert_Splittung) == 0))
                            {
                                if (!bVA_nvcK)
                                {
                                    ZephirDataTable dtch = null;
                                    int posID = 0;
                                    string pChainIDs = "";
                                    // History starts from the printed document unless the
                                    // cumulated setting switches it to beleg.
                                    var iFirstBelegID = druckBeleg.ID;

                                    if (pos is FolgeArtikelPosition)
                                    {
                                        posID = (pos as FolgeArtikelPosition).BestellungsPositionID;
                                        // VorgängerpositionenIDs were filled during the merge.
                                        // They form the chain filter as a comma-separated list.
                                        foreach (var vorgpos in (pos as FolgeArtikelPosition).VorgängerpositionenIDs)
                                        {
                                            pChainIDs += vorgpos.ToString() + ",";
                                        }
                                    }
                                    else if (pos is BasisArtikelPosition)
                                    {
                                        posID = (pos as BasisArtikelPosition).BestellungsPositionID;
                                        foreach (var vorgpos in (pos as BasisArtikelPosition).VorgängerpositionenIDs)
                                        {
                                            pChainIDs += vorgpos.ToString() + ",";
                                        }
                                    }

                                    if (((int)belegDruckeinstellungen & (int)BelegDruckeinstellungen.GAEB_Kumuliert) != 0)
                                        iFirstBelegID = beleg.ID;

                                    pChainIDs = pChainIDs.TrimEnd(',');
                                    // An empty chain becomes "0", so GaebSupport always receives a
                                    // non-empty list.
                                    if (pChainIDs.Length == 0)
                                        pChainIDs = "0";

                                    {
                                        // dtch comes back as a cursor over the history rows and is
                                        // advanced once per inserted row.
                                        Dictionary<int, GaebPosition> dictStornoPositionen = GaebSupport.ABRUndStornobelege(iFirstBelegID, druckBeleg.BelegDatum, vorgängerBelegID, out dtch, posID.ToString(), pChainIDs, false, true, true, true, true);

                                        // Without cancellations or partial invoices, the rest of
                                        // this position is skipped and no QuellzeileABR is set.
                                        if (dictStornoPositionen == null || dictStornoPositionen.Keys.Count <= 0)
                                            continue;

                                        // Stornos als neue Positionen einfügen
                                        int vorgBelID;
                                        // Numbering of the history rows starts at 01.
                                        int sCounter = 1;
                                        decimal protAbgesamt = 0; // Abzugswert Prozentuale als Kumulierung offset
                                        decimal geldAbgesamt = 0; // Abzugswert Geldwert als Kumulierung offset

                                        // Later positions move one number down to leave room for
                                        // the inserted history rows.
                                        foreach (var position in positionen.Where(p => positionen.IndexOf(p) > positionen.IndexOf(pos)))
                                        {
                                            // All later positions move down by one, once per
                                            // position, however many history rows follow.
                                            position.BelegPosition = position.BelegPosition + 1;
                                        }

                                        foreach (var sBelID in dictStornoPositionen)
                                        {
                                            // The history ends at the document it starts from, and
                                            // that document gets no row.
                                            vorgBelID = sBelID.Key;
                                            // The history stops at the document that the history
                                            // starts from.
                                            if (vorgBelID == iFirstBelegID)
                                                break;

                                            if (sBelID.Key == vorgBelID)
                                            {
                                                posCounter += 1;
                                                // The row variable is reused. The article's own row
                                                // was already handled above.
                                                row = dt.NewRow();

                                                // The history row shows the partial invoice or
                                                // cancellation number text as its description.
                                                row[dcBez1] = sBelID.Value.BelegNummerText;
                                                row[dcBelegID] = druckBeleg.ID;
                                                row[dcPosID] = pos.ID;
                                                if (pos is IArtikelPosition)
                                                    row[dcBestellungPosID] = (pos as IArtikelPosition).BestellungsPositionID;
                                                // Every history row of a position gets the same
                                                // number, one above the position.
                                                row[dcPos] = pos.BelegPosition + 1;
                                                row[dcPositionsanzeige] = "";
                                                row[dcKundenposition] = "";
                                                row[dcTyp] = BelegeToolkit.PositionsTypKürzelExt(pos.PositionsTyp);
                                                row[dcTypID] = (int)pos.PositionsTyp;
                                                row[dcFormatPositionsTyp] = "";
                                                row[dcBestellnummer] = "";
                                                row[dcZeichnungsnummer] = "";
                                                row[dcFälligkeitsdatum] = "";
                                                row[dcFälligkeitsdatum2] = "";
                                                row[dcMHD] = "";
                                                // Partial invoices are marked "ABR", other entries
                                                // by their type key name.
                                                row[dcAlternativ] = (sBelID.Value.Schlüssel == TypSchlüssel.Abschlagsrechnung) ? "ABR".Translate() : (sBelID.Value.Schlüssel.ToString());
                                                row[dcQuellzeile] = "";
                                                row[dcQuellzeileABR] = "";
                                                row[dcBelegNr2] = "";
                                                row[dcVersion] = druckBeleg.Version;

                                                row[dcProformabezug] = "";
                                                row[dcXTeilsumme] = 0;
                                                row[dcZuammenhalten] = (drAnsicht & ArtikelDruckAnsicht.Zusammenhalten) != 0;

                                                // History rows carry the position number plus a
                                                // two-digit counter, such as "1.2~01".
                                                row[dcPositionsanzeige] = $"{ap.BelegPositionsNummerAlternativ}~{sCounter.ToString("00")}";

                                                // Partial invoice percentages and amounts add up. A
                                                // final entry shows only what is left after the
                                                // earlier ones and then resets the running totals.
                                                // For example, 100% after 30% and 40% shows 30.00%.
                                                if (BelegTypen.IstRechnungsbeleg(sBelID.Value.Belegtyp) && sBelID.Value.Schlüssel == TypSchlüssel.Abschlagsrechnung)
                                                {
                                                    protAbgesamt = protAbgesamt + sBelID.Value.Prozent;
                                                    geldAbgesamt = geldAbgesamt + sBelID.Value.GesamtpreisNettoNegativ;
                                                    row[dcMenge] = sBelID.Value.Prozent.ToString("N2");
                                                    row[dcEinheit] = "%";
                                                }
                                                else if (BelegTypen.IstStornobeleg(sBelID.Value.Belegtyp))
                                                {
                                                    row[dcMenge] = sBelID.Value.Abschlagsmenge.Menge();
                                                    row[dcEinheit] = ap.WaWiEinheit.Bezeichnung_ML(empfängerSpracheIsoCode);
                                                }
                                                else
                                                {
                                                    var prozent = sBelID.Value.Prozent - protAbgesamt;
                                                    var geldsum = sBelID.Value.GesamtpreisNettoNegativ - geldAbgesamt;
                                                    // Writes the remaining amount back into the
                                                    // dictionary value, so the total below reads it.
                                                    sBelID.Value.GesamtpreisNettoNegativ = geldsum;
                                                    row[dcMenge] = prozent.ToString("N2");
                                                    protAbgesamt = 0;
                                                    geldAbgesamt = 0;
                                                    row[dcEinheit] = "%";
                                                }
                                                {
                                                    if (belegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.Rabattierte_Preise))
                                                    {
                                                        row[dcRabatt] = 0.0M;
                                                        // With discounted prices the unit price is the net
                                                        // price after discount.
                                                        row[dcEinzelpreis] = druckBeleg.BW_zu_GUI(ap.EinzelPreisNettoNachRabatt, npreis);
                                                    }
                                                    else
                                                    {
                                                        row[dcRabatt] = (pos is IArtikelPosition) ? (pos as IArtikelPosition).Rabatt : 0;
                                                        row[dcEinzelpreis] = druckBeleg.BW_zu_GUI(ap.EinzelPreis, npreis);
                                                    }

                                                    row[dcVerkaufspreis] = druckBeleg.BW_zu_GUI(ap.VKpreis, npreis);
                                                    decimal gsn = 0;
                                                    // Partial invoices use the Abschlagswert,
                                                    // cancellations the tender net total, and other
                                                    // entries show zero.
                                                    if (BelegTypen.IstRechnungsbeleg(sBelID.Value.Belegtyp))
                                                        gsn = sBelID.Value.Abschlagswert;
                                                    else if (BelegTypen.IstStornobeleg(sBelID.Value.Belegtyp))
                                                    {
                                                        gsn = sBelID.Value.gesamtpreisNettoGaeb;
                                                    }
                                                    row[dcGesamtpreis] = druckBeleg.BW_zu_GUI(gsn, 2);
                                                }
                                                // The history row is added right after the
                                                // position's own row.
                                                dt.Rows.Add(row);
                                                // Moves the history cursor along with each inserted
                                                // row.
                                                dtch.Next();
                                                sCounter++;
                                            }
                                        }
                                        // Skips the QuellzeileABR assignment for positions that
                                        // got history rows.
                                        continue;
                                    }
                                }
                            }
                            // Positions without history get their stored partial invoice source
                            // line, or an empty string.
                            row[dcQuellzeileABR] = (string.IsNullOrEmpty(pos.QuellZeileABR)) ? "" : pos.QuellZeileABR;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Rethrowing with throw keeps the original stack trace.
                throw;
            }
            finally
            {
                // Puts back the quantities that the tender merge changed on cloned follow-up
                // positions.
                if (positionen != null && GaebPositionMergenDict != null && GaebPositionMergenDict.Count > 0)
                {
                    // Runs over the final list, which after a tender merge holds the merged
                    // copies.
                    foreach (var p in positionen)
                    {
                        var fp = p as FolgeArtikelPosition;

                        if (fp != null)
                        {
                            // Writes a trace line for each follow-up position checked.
                            Trace.WriteLine("RESTORE", "BelegDruck");
                            // Only a differing quantity is written back.
                            if (fp.Menge != fp.OriginalMenge)
                                fp.Menge = fp.OriginalMenge;
                        }
                    }
                }
            }
        }
    }
}
