/*
 * Collects and prepares the earlier invoices, cancellations and installment positions that belong
 * to a GAEB main order, so a partial or final invoice can be computed and printed against them.
 * ABRUndStornobelege builds one SQL query over order positions, purchase positions, purchase
 * documents and tax keys, labels each row with a running number text, and folds the rows into one
 * GaebPosition per document ID. ABRUndStornobelegeGefiltert derives that method's ID lists from a
 * loaded document and then delegates to it. ABRKumuliert merges the positions of several ABR
 * documents into the order's own position list and places their texts. GAEBKorrektur runs
 * ABRUndStornobelege again for every stored partial or final invoice, rewrites values that
 * disagree inside one transaction, and returns the corrected documents.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DatabaseLibrary;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using BelegController = WaWi.Belege.Base.BelegController;

#endregion

namespace WaWi.Belege.Base
{
    public class GaebSupport
    {
        /// <summary>
        /// Returns the earlier settlement documents of the order HauptbelegID, keyed by document
        /// ID, and hands back the raw rows through ZDT. The result depends on the flags: with
        /// ExistiertSchlussrechnung it only reports whether rows exist (a dictionary with key 0 and
        /// a null value, or null). Otherwise rows up to the last earlier TSR/SRE are dropped and
        /// the rest become GaebPositions. Position columns are selected and quantities and prices
        /// computed only when BestellungartikelPositonenID is not "0". Both ID lists must be
        /// comma-separated integers, because they are spliced into IN(...) clauses.
        /// </summary>
        public static Dictionary<int, GaebPosition> ABRUndStornobelege(int BelegID, ZephirDate Rechnungsdatum,
            int HauptbelegID, out ZephirDataTable ZDT, string BestellungartikelPositonenID = "0",
            string VorgängerPositionsIDs = "0", bool ExistiertSchlussrechnung = false, bool Belegdruck = false,
            bool BelegnummerSetzen = true, bool ABR = true, bool StornobelegeListen = false)
        {
            // Normalises both lists to plain integers before they are concatenated into the SQL. A
            // non-numeric entry throws here, before any query runs.
            BestellungartikelPositonenID = IDListeBereinigen(BestellungartikelPositonenID);
            VorgängerPositionsIDs = IDListeBereinigen(VorgängerPositionsIDs);

            Dictionary<int, GaebPosition> Schlußrechnungspositionen = new Dictionary<int, GaebPosition>();
            string SQL = "SELECT DISTINCT e1.BelegID,";

            // Position-level columns exist only when specific order positions were requested;
            // later reads of EinkaufArtikelPositionenID, fpAbschlagMenge and similar columns are
            // guarded by the same "0" test.
            if (!(BestellungartikelPositonenID == "0"))
            {
                // Nightwish is "Amarant" for rows whose predecessor position is in the given list
                // and "Normal" otherwise; no code shown here reads that column.
                SQL +=
                    "e1.EinkaufArtikelPositionenID,e1.fpMenge as Menge,IF(e1.VorgaengerPositionID IN (" +
                    VorgängerPositionsIDs +
                    "), \"Amarant\", \"Normal\") AS Nightwish,e1.fpGesamtpreis, eb1.fpRabatt, eb1.fpEnergieZuschlag, e1.fpRohertrag,b.BestellungArtikelPositionenID,e1.fpAbschlagswert, e1.fpAbschlagMenge, e1.fpGesamtpreisSchlussrechnung,e1.fpVKPreis,";
            }

            // Belegnummer is selected twice: the first copy is overwritten with a display text by
            // the numbering loop, while BelegnummerReal keeps the raw number for
            // GaebPosition.BelegNummer.
            SQL += "eb1.fpRabatt, e1.fpGesamtpreis, eb1.dateAusgang AS DateFB, eb1.dateLetzteZahlung, eb1.Belegnummer, eb1.Belegnummer AS BelegnummerReal,eb1.Belegtyp,eb1.eTypSchluessel,";

            //Menge/Prozent berechnen für die jetzige Abschlagsrechnung über die BestellArtikel.b1.fpMenge*100/b.fpMenge
            if (Belegdruck)
            {
                // Percentage of the order quantity covered by this row, with the sign flipped; for
                // example e1.fpMenge -5 against b.fpMenge 20 gives -5*-100/20 = 25. An order
                // quantity of 0 yields 0 rather than a division.
                SQL += "IF(b.fpMenge=0,0,e1.fpMenge*-100/b.fpMenge) AS Prz1,";
            }

            // Each tax base is scaled back by 100/(100 - document discount), so a discount of 20
            // turns a stored base of 80 into 100.
            SQL +=
                "eb1.fpStSchlWert1 * 100 / (100 - eb1.fpRabatt) AS fpStSchlWert1,eb1.fpStSchlSteuerbetrag1,st1.fpSteuersatz AS fpSteuersatz1,eb1.fpStSchlWert2 * 100 / (100 - eb1.fpRabatt) AS fpStSchlWert2,eb1.fpStSchlSteuerbetrag2,st2.fpSteuersatz AS fpSteuersatz2,eb1.fpStSchlWert3 * 100 / (100 - eb1.fpRabatt) AS fpStSchlWert3,eb1.fpStSchlSteuerbetrag3,st3.fpSteuersatz AS fpSteuersatz3,";
            SQL += "eb1.fpGesamtwert,";
            SQL += "0 AS fpGesamtwert2,"; // Der Schlußrechnungswert kann sich nur aus der/den Rechnung/en ergeben

            SQL += "eb1.eBruttoNetto\r";


            // The query starts from the order positions and left-joins purchase positions, their
            // documents and up to three tax keys per document.
            SQL += "FROM bestellungartikelpositionen b\r";

            SQL += "LEFT JOIN einkaufartikelpositionen e1 ON e1.BestellungArtikelPositionenID=b.BestellungArtikelPositionenID\r";

            SQL += "LEFT JOIN einkaufbeleg eb1 ON eb1.BelegID=e1.BelegID\r";

            SQL += "LEFT JOIN steuerschluessel st1 ON st1.SteuerschluesselID=eb1.StSchlID1\r";
            SQL += "LEFT JOIN steuerschluessel st2 ON st2.SteuerschluesselID=eb1.StSchlID2\r";
            SQL += "LEFT JOIN steuerschluessel st3 ON st3.SteuerschluesselID=eb1.StSchlID3\r";

            SQL += string.Format("WHERE b.BestellungID={0}", HauptbelegID);

            //alle Belegtypen(Rechnung(normal),Rechnung(historisch),Stornozweck,Stornoeinkaufsrechnung) die Teilschlussrechnung für GAEB in Frage kommen
            SQL += string.Format(" AND (((eb1.Belegtyp={0} OR eb1.Belegtyp={1})",
                BelegTypen.Einkaufsrechnung, BelegTypen.Einkaufsgutschrift);

            // The allowed type keys narrow to TSR_SRE when a final invoice exists and use
            // TSR_SRE_ABR otherwise.
            if (ExistiertSchlussrechnung) SQL += " AND eb1.eTypSchluessel IN(" + TypSchlüsselHelper.TSR_SRE + ")";
            else SQL += " AND eb1.eTypSchluessel IN(" + TypSchlüsselHelper.TSR_SRE_ABR + ")";
            // Two parentheses are open at this point; the cancellation branch closes the inner
            // one, ORs in the two cancellation document types and closes the outer one, while the
            // else branch simply closes both.
            if (StornobelegeListen)
            {
                SQL += string.Format(") OR eb1.Belegtyp={0} OR eb1.Belegtyp={1})",
                    BelegTypen.Storno_Lieferschein, BelegTypen.Storno_SchlussausgangsrechnungFürEin);
            }
            else
            {
                SQL += "))";
            }

            //Da die ABR und SRE die jetzt zu erstellen sind(ihrem Datum nach) in der Zukunft liegen,
            //UND bei GAEB sowieso alle ABR freigegeben sind, müssen wir 
            //Nach der eingegebene BelegID filtern
            if (ExistiertSchlussrechnung) SQL += string.Format(" AND eb1.BelegID>{0}\r", BelegID);
            else SQL += " AND eb1.BelegID<" + (Belegdruck || ABR ? "=" : "") + $"{BelegID}\r";

            //alle Abrechnungsbelege die in Bezug zu den jetzigen Artikelpositionen stehen
            if (BestellungartikelPositonenID != "0")
            {
                // nur die Artikelpositionen die in Bezug zu unserem EIN-Beleg stehen.
                SQL += " AND e1.BestellungArtikelPositionenID IN(" + BestellungartikelPositonenID + ")\r";

                //Mittels der in der EAP versteckten OFFEN-Positionen, die einen Hinweis auf die Folgeheaderbelege in einen Text speichern, bestimmen wir die Folgebelege
                //dabei bekommt ein Hauptbeleg AFO auch einen Text
                //wichtig, sonst haben wir unerwünschte Artikelpositionen, die von Folgeeinkäufen kommen könnten

                //bei der SRE spielt dieser Filter keine Rolle, da wir die ja gruppiert nach Hauptbelege abrufen wollen.
                SQL += " AND ((e1.VorgaengerPositionID IN(" + VorgängerPositionsIDs +
                ") OR e1.VorgaengerPositionID IS NULL) OR eb1.eTypSchluessel IN(" + TypSchlüsselHelper.TSR_SRE +
                "))\r";
            }

            // Sorting by the first column (BelegID) lets the numbering loop detect consecutive
            // rows of the same document and lets the removal loop treat row order as document
            // order.
            SQL += "ORDER BY 1";

            ZDT = new ZephirDataTable(DbConnection.Current, SQL);
            ZDT.First();
            ZDT.CreateTemplate(DbConnection.Current);

            bool bestellungartikelPositonenIDIstNicht0 = !(BestellungartikelPositonenID == "0");

            // The cursor is set back to the first row after CreateTemplate, so the numbering loop
            // starts at the top.
            ZDT.First();

            int AbschlagsrechnungsCounter;
            int TeilSchlußrechnungsCounter = 0;
            int RechnungsCounter = 0;
            int SRECounter = 0;
            int StornobelegCounter = 0;

            bool istRechnungAlsEinkaufbelegVorhanden = false;
            // Lists the order's follow-up documents with the Abschlagsrechnung type key; a row's
            // position in this list becomes its ABR number when specific positions were requested.
            IList abschlagsrechnungenVerwaltungList = DbConnection.Current.getmore(
                BelegSuche.FolgeBelegeQuery(HauptbelegID, true,
                    $"b.eTypSchluessel = {(int)TypSchlüssel.Abschlagsrechnung}", false),
                Array.Empty<Parameter>());
            // Rewrites Belegnummer in each row into a label such as "2. Abschlagsrechnung 4711 vom
            // <date>". The label is only built when BelegnummerSetzen is true, and so is the flag
            // used by the final-invoice check below.
            if (BelegnummerSetzen)
            {
                //Läuft über Belege und entscheidet wenns ein Stornobeleg ist, ob er in der Tabelle wirklich auftaucht mit der Belegnummer des Referenzbeleges.

                string belegNummerVorher = "";
                while (!ZDT.EOF)
                {
                    string Text = "";
                    TypSchlüssel schlüssel = (TypSchlüssel)ZDT.GetInt32("eTypSchluessel");
                    BelegTyp Belegtyp = (BelegTyp)ZDT.GetInt32("Belegtyp");

                    //--ABR--STR--STO--ABR--ABR--STO--STR--SRE
                    //--1----1----1----2----3----2----2----1
                    if (belegNummerVorher == ZDT.GetString("Belegnummer"))
                    {
                        if (schlüssel == TypSchlüssel.Abschlagsrechnung)
                        {
                            RechnungsCounter--;
                        }
                        else if (BelegTypen.IstStornobeleg(Belegtyp))
                        {
                            StornobelegCounter--;
                        }
                    }

                    belegNummerVorher = ZDT.GetString("Belegnummer");
                    // ein storno/Stornoeingangsrechnung taucht nur wenn ein Rechnung kommt sonst nicht
                    if (bestellungartikelPositonenIDIstNicht0 && (schlüssel == TypSchlüssel.Abschlagsrechnung))
                    {
                        // suchen nach der index für die nummerierung


                        foreach (IList entry in abschlagsrechnungenVerwaltungList)
                        {
                            // An entry matches on document number in column 1 and on the type key
                            // in column 42 compared to the row's key.
                            if (entry[1].ToString() == ZDT.GetString("Belegnummer") &&
                                (sbyte)entry[42] == (int)schlüssel)
                            {
                                RechnungsCounter = abschlagsrechnungenVerwaltungList.IndexOf(entry);
                                break;
                            }
                        }
                    }

                    // The checks run in order, so a row with an ABR, TSR or SRE key is never
                    // counted as a cancellation. Rows matching none of the four cases only get the
                    // number-and-date part.
                    if (schlüssel == TypSchlüssel.Abschlagsrechnung)
                        Text = Sprachtools.Translate("{0}. Abschlagsrechnung ", ++RechnungsCounter);
                    else if (schlüssel == TypSchlüssel.Teilschlussrechnung)
                        Text = Sprachtools.Translate("{0}. Teilschlussrechnung ", ++TeilSchlußrechnungsCounter);
                    else if (schlüssel == TypSchlüssel.Schlussrechnung)
                        Text = Sprachtools.Translate("{0}. Schlussrechnung ", ++SRECounter);
                    else if (BelegTypen.IstStornobeleg(Belegtyp))
                        Text = Sprachtools.Translate("{0}. Stornierung ", ++StornobelegCounter);


                    Text += Sprachtools.Translate("{0} vom {1}", ZDT.GetString("Belegnummer"),
                        ZDT.GetDateTime("DateFB").ToShortDateString());

                    ZDT["Belegnummer"] = Text;
                    istRechnungAlsEinkaufbelegVorhanden = true;

                    ZDT.Next();
                }
            }

            // This mode only answers whether earlier rows exist: key 0 with a null value means
            // yes, null means no. The flag is only set inside the numbering loop, so with
            // BelegnummerSetzen false this always returns null.
            if (ExistiertSchlussrechnung)
            {
                if (istRechnungAlsEinkaufbelegVorhanden)
                {
                    Schlußrechnungspositionen.Add(0, null);
                    return Schlußrechnungspositionen;
                }

                return null;
            }

            //löschen der Zeilen mit den anderen Belegen
            AbschlagsrechnungsCounter = 0;
            // Walks backwards to the latest row from another document that is a partial or final
            // invoice, then removes Cursor+1 rows from the top. Only documents after that invoice
            // remain. Example: ABR 5, TSR 8, ABR 9, current 12 drops the rows of 5 and 8.
            ZDT.Last();
            while (!ZDT.BOF)
            {
                int EinkaufBeurteilungsschlüssel = ZDT.GetInt32("eTypSchluessel");
                if (ZDT.GetInt32("BelegID") != BelegID)
                {
                    if (EinkaufBeurteilungsschlüssel == (int)TypSchlüssel.Teilschlussrechnung ||
                        EinkaufBeurteilungsschlüssel == (int)TypSchlüssel.Schlussrechnung)
                    {
                        AbschlagsrechnungsCounter = ZDT.Cursor;

                        for (int i = 0; i <= AbschlagsrechnungsCounter; i++)
                        {
                            ZDT.RemoveRow(0);
                        }

                        // Only the latest such invoice matters, since removing from the top also
                        // discards every earlier one.
                        break;
                    }
                }

                ZDT.Prior();
            }

            ZDT.First();
            while (!ZDT.EOF)
            {
                GaebPosition pos = new GaebPosition();
                pos.Belegtyp = (BelegTyp)ZDT.GetInt32("Belegtyp");
                pos.Schlüssel = (TypSchlüssel)ZDT.GetInt32("eTypSchluessel");
                pos.BelegNummer = ZDT.GetInt64("BelegnummerReal");

                pos.BelegDatum = ZDT.GetDateTime("DateFB");
                // A single ID parses and is used as the position ID of every row. A list such as
                // "12,15" fails to parse, so each row supplies its own
                // BestellungArtikelPositionenID. "0" parses to 0.
                if (!int.TryParse(BestellungartikelPositonenID, out int id))
                {
                    pos.BestellungartikelPositonenID = ZDT.GetInt32("BestellungArtikelPositionenID");
                }
                else
                {
                    pos.BestellungartikelPositonenID = id;
                }

                pos.ABRBelegID = ZDT.GetInt32("BelegID");
                if (BestellungartikelPositonenID != "0")
                {
                    pos.ABRPositonsID = ZDT.GetInt32("EinkaufArtikelPositionenID");
                }

                if (Belegdruck)
                {
                    pos.Prozent = ZDT.GetDecimal("Prz1");
                }

                if (BestellungartikelPositonenID != "0")
                {
                    pos.Abschlagswert = ZDT.GetNullsafeDecimal("fpAbschlagswert");
                    pos.Abschlagsmenge = ZDT.GetNullsafeDecimal("fpAbschlagMenge");
                    pos.GesamtpreisSchlussrechnung = ZDT.GetNullsafeDecimal("fpGesamtpreisSchlussrechnung");
                    decimal abrGesamtPreis = ZDT.GetNullsafeDecimal("fpGesamtpreis");
                    decimal einzelpreisRabbattiert = ZDT.GetNullsafeDecimal("fpVKPreis");

                    pos.EinzelpreisRabattiert = einzelpreisRabbattiert;
                    pos.gesamtpreisNettoGaeb = abrGesamtPreis;

                    // For an ABR, the quantity and price already settled (Abschlagsmenge) are
                    // taken out. Menge 10, Abschlagsmenge 4, VK price 5 and total 50 give
                    // Gesamtpreis 50 - 4*5 = 30 and Menge 6.
                    if (TypSchlüssel.Abschlagsrechnung == pos.Schlüssel)
                    {
                        pos.Menge = ZDT.GetDecimal("Menge");
                        pos.Gesamtpreis = abrGesamtPreis - (pos.Abschlagsmenge * einzelpreisRabbattiert);
                        pos.Menge -= pos.Abschlagsmenge;
                    }
                    else if (BelegTypen.IstStornobeleg(pos.Belegtyp))
                    {
                        pos.Menge += pos.Abschlagsmenge;
                        pos.Abschlagsmenge = ZDT.GetDecimal("Menge");
                        pos.Gesamtpreis += abrGesamtPreis - pos.GesamtpreisSchlussrechnung;
                    }
                    else
                    {
                        pos.Menge -= pos.Abschlagsmenge;
                        pos.Gesamtpreis -= abrGesamtPreis - pos.GesamtpreisSchlussrechnung;
                    }

                    pos.Belegrabatt = ZDT.GetDecimal("fpRabatt");
                    pos.Energiekonstenzuschlag = ZDT.GetDecimal("fpEnergieZuschlag");
                    // The net value applies the document discount, then the energy surcharge, then
                    // rounds; Gesamtpreis 100 with discount 10 and surcharge 2 gives 100*0.9*1.02
                    // = 91.8.
                    pos.GesamtpreisNetto = FMath.Round(pos.Gesamtpreis * (1 - pos.Belegrabatt / 100) *
                                                       (1 + pos.Energiekonstenzuschlag / 100));
                }
                else
                {
                    pos.gesamtpreisNettoGaeb = ZDT.GetNullsafeDecimal("fpGesamtpreis");
                    pos.Gesamtpreis = ZDT.GetNullsafeDecimal("fpGesamtpreis");
                }

                pos.BelegNummerText = ZDT.GetString("Belegnummer");

                // One entry per document ID. Later rows of the same document add their settled
                // value, settled quantity, final-invoice total, quantity, net value and percentage
                // to the existing entry. The other fields keep the values of the first row.
                if (!Schlußrechnungspositionen.ContainsKey(pos.ABRBelegID))
                {
                    Schlußrechnungspositionen.Add(pos.ABRBelegID, pos);
                }
                else //bei Storno-EABR kann sowas vorkommen
                {
                    Schlußrechnungspositionen[pos.ABRBelegID].Abschlagswert += pos.Abschlagswert;
                    Schlußrechnungspositionen[pos.ABRBelegID].Abschlagsmenge += pos.Abschlagsmenge;
                    Schlußrechnungspositionen[pos.ABRBelegID].GesamtpreisSchlussrechnung +=
                        pos.GesamtpreisSchlussrechnung;
                    Schlußrechnungspositionen[pos.ABRBelegID].Menge += pos.Menge;
                    Schlußrechnungspositionen[pos.ABRBelegID].GesamtpreisNetto += pos.GesamtpreisNetto;
                    Schlußrechnungspositionen[pos.ABRBelegID].Prozent += pos.Prozent;
                }

                ZDT.Next();
            }

            return Schlußrechnungspositionen;
        }

        /// <summary>
        /// Parses each comma-separated entry as a long and joins them again, which trims spaces and
        /// strips leading zeros (" 12, 015" becomes "12,15"). Null or empty input is returned
        /// unchanged, and a non-numeric entry throws FormatException.
        /// </summary>
        private static string IDListeBereinigen(string ids)
        {
            if (string.IsNullOrEmpty(ids))
            {
                return ids;
            }

            return string.Join(",", ids.Split(',').Select(id => long.Parse(id.Trim()).ToString()));
        }


        /// <summary>
        /// Takes the purchase-order position IDs and predecessor IDs from the document BelegID
        /// itself and then calls ABRUndStornobelege with them. An empty list is replaced by "0",
        /// which switches that method to document-level rows.
        /// </summary>
        public static Dictionary<int, GaebPosition> ABRUndStornobelegeGefiltert(int BelegID, ZephirDate Rechnungsdatum,
            int HauptbelegID, out ZephirDataTable ZDT, bool ExistiertSchlussrechnung = false, bool Belegdruck = false,
            bool BelegnummerSetzen = true, bool ABR = true, bool StornobelegeListen = false)
        {
            string VorgängerPositionsIDs = "";
            string BestellungartikelPositonenID = "";

            IBeleg auftrag = BelegController.BelegLaden(BelegID, false);
            // Only follow-up article positions linked to an order position (ID > 0) contribute;
            // others would not match any order row in the query.
            foreach (FolgeArtikelPosition apos in auftrag.Positionen.ToCloneArray()
                .Where(p => p is FolgeArtikelPosition && (p as FolgeArtikelPosition).BestellungsPositionID > 0))
            {
                BestellungartikelPositonenID += apos.BestellungsPositionID + ",";
                // A position that lists several predecessors contributes all of them; otherwise
                // its single VorgängerPositionID is used.
                if (apos.VorgängerpositionenIDs.Count > 0)
                {
                    foreach (int id in apos.VorgängerpositionenIDs)
                    {
                        VorgängerPositionsIDs += id + ",";
                    }
                }
                else
                {
                    VorgängerPositionsIDs += apos.VorgängerPositionID + ",";
                }
            }

            // The trailing comma from the loop is removed so the lists can go straight into
            // IN(...).
            VorgängerPositionsIDs = VorgängerPositionsIDs.TrimEnd(',');
            BestellungartikelPositonenID = BestellungartikelPositonenID.TrimEnd(',');
            if (string.IsNullOrEmpty(VorgängerPositionsIDs))
            {
                VorgängerPositionsIDs = "0";
            }

            if (string.IsNullOrEmpty(BestellungartikelPositonenID))
            {
                BestellungartikelPositonenID = "0";
            }

            return ABRUndStornobelege(BelegID, Rechnungsdatum, HauptbelegID, out ZDT, BestellungartikelPositonenID,
                VorgängerPositionsIDs,
                ExistiertSchlussrechnung, Belegdruck, BelegnummerSetzen, ABR, StornobelegeListen);
        }


        /// <summary>
        ///     Für "ABR" die Kummulierung Positionen in die "AFO"
        /// </summary>
        /// <param name="ABRs">Eine Liste aller ABR aller AFOs</param>
        /// <param name="EmpfängerSpracheIsoCode"></param>
        /// <param name="BelegIDLetzteABR">BelegID der letzten ABR</param>
        /// <returns>Eine Liste die nur die letzte ABR enthält, in der ALLE AFO-Pos stehen.</returns>
        public static List<IBeleg> ABRKumuliert(List<IBeleg> ABRs, IsoCode EmpfängerSpracheIsoCode,
            int BelegIDLetzteABR)
        {
            // Builds one document from the order behind the first ABR: it contains only the order
            // positions that some ABR refers to, with quantities summed across all ABRs and texts
            // taken from the last ABR. The result list always holds just that modified order
            // document. ABRs must be non-empty, its first document must have an article position
            // with an order position, and one ABR must have the ID BelegIDLetzteABR.
            List<IBeleg> ReturnListe = new List<IBeleg>();
            // Snapshot of the order's positions taken before anything is removed or moved; the
            // text placement below uses it to look up the original sequence.
            List<IPosition> ABRPositionen = ABRs[0].ArtikelPositionen[0].BestellungsPosition.Beleg.Positionen
                .ToCloneArray()
                .ToList(); // Die Artikelpositionen des "BELEG_bestellung"
            IBeleg auftrag = ABRs[0].ArtikelPositionen[0].BestellungsPosition.Beleg;
            // Every order position starts as excluded; the matching loop clears the flag for each
            // position that some ABR position refers to, and the rest are removed afterwards.
            auftrag.Positionen.ToCloneArray().ToList().ForEach(p =>
                    p.NichtEnthalten =
                        true // Nimm erstmal alle raus, und nimm nur die Positionen auf, zu denen es eine Folgeposition gibt
            );

            bool istAmbEinkaufbeleg = false;
            foreach (IBeleg ABR in ABRs)
            {
                // Overwritten for every ABR, so only the last document in the list decides the
                // resulting document type.
                istAmbEinkaufbeleg = BelegTypen.IstEinkaufbeleg(ABR.BelegTyp);
                foreach (IPosition pos in ABR.Positionen)
                {
                    foreach (IPosition hpos in auftrag.Positionen)
                    {
                        // An ABR position belongs to an order position when its
                        // BestellungsPositionID equals the order position's ID; the break below
                        // ties each ABR position to at most one order position.
                        if (pos is FolgeArtikelPosition && hpos is BasisArtikelPosition
                            && ((FolgeArtikelPosition)pos).BestellungsPositionID == hpos.ID)
                        {
                            BasisArtikelPosition basiPOS = hpos as BasisArtikelPosition;
                            if (basiPOS != null)
                            {
                                FolgeArtikelPosition faPos = pos as FolgeArtikelPosition;
                                if (faPos != null)
                                {
                                    basiPOS.SetVorgängerPosition(faPos.VorgängerPosition.ID, faPos.VorgängerPosition.BelegID);
                                    if (faPos.VorgängerPositionID > 0)
                                    {
                                        basiPOS.VorgängerpositionenIDs.Add(faPos.VorgängerPositionID);
                                    }

                                    // The flag is still set only on the first match, so the first
                                    // ABR sets the quantity. Each further ABR adds its quantity
                                    // and appends a source line to QuellZeileABR; quantities 3 and
                                    // 2 give Menge 5 and one source line.
                                    if (hpos.NichtEnthalten)
                                    {
                                        basiPOS.Menge = faPos.Menge;
                                    }
                                    else
                                    {
                                        basiPOS.QuellZeileABR +=
                                            Sprachtools.Translate(
                                                "ABR {0} vom {1} {2} {3}\n",
                                                ABR.BelegNummer,
                                                ABR.BelegDatum.Datum.ToShortDateString(),
                                                faPos.Menge, faPos.WaWiEinheit.Bezeichnung_ML(EmpfängerSpracheIsoCode));
                                        basiPOS.Menge += faPos.Menge;
                                    }
                                    basiPOS.KumulierungFolgepos.Add(faPos);
                                }
                            }

                            // Print view, print settings, BelegNummer2 and the GAEB reference
                            // position come from the last ABR only, so the combined document
                            // prints like that document.
                            if (ABR.ID == BelegIDLetzteABR)
                            {
                                //die Direkteinlesung des FolgeArtikelprotokolls und der Preise von der letzten ABR
                                hpos.ArtikelDruckAnsicht = pos.ArtikelDruckAnsicht;
                                auftrag.BelegDruckeinstellungen = pos.Beleg.BelegDruckeinstellungen;
                                auftrag.BelegNummer2 = pos.Beleg.BelegNummer2;
                                if (hpos is IArtikelPosition && pos is IArtikelPosition)
                                {
                                    ((IArtikelPosition)hpos).GaebABRPos = (IArtikelPosition)pos;
                                }
                            }

                            hpos.NichtEnthalten = false;
                            break;
                        }
                    }
                }
            }

            //Das sind Positionen ohne Folgeposition, die wieder entfernt werden.
            auftrag.Positionen.RemoveWhere(p => p.NichtEnthalten);

            //Positionen mit GAEB-Hauptposition werden hinter ihre Hauptposition verschoben
            foreach (IArtikelPosition apos in auftrag.Positionen.ToCloneArray()
                         .Where(v => v is IArtikelPosition && !string.IsNullOrEmpty(v.GaebHauptPosNr)))
            {
                // Each GAEB sub-position is taken out and put right after its main position. When
                // the main position is not in the list, it goes back to its old index.
                int index = auftrag.Positionen.IndexOf(apos);
                auftrag.Positionen.Remove(apos);
                IArtikelPosition hapos =
                    auftrag.Positionen.ToCloneArray().FirstOrDefault(p => p.ID == apos.GaebHauptPos.ID) as
                        IArtikelPosition;
                int indexh = hapos == null ? -1 : auftrag.Positionen.IndexOf(hapos);
                if (indexh < 0)
                {
                    auftrag.Positionen.Insert(index, apos);
                }
                else
                {
                    auftrag.Positionen.Insert(indexh + 1, apos);
                }
            }

            //Text muss in der letzten Rechung stehen
            bool neuSortiert = false;
            IBeleg letzteABR = ABRs.First(ABR => ABR.ID == BelegIDLetzteABR);
            // The merge-and-sort path runs only when every normal text in the last ABR and every
            // article position in the order has an alternative position number; otherwise the
            // texts are placed one by one further down.
            if (letzteABR.Positionen.ToCloneArray().Count(p => p is ITextPosition iv && !iv.isDruckPrioText() && string.IsNullOrEmpty(
                    iv.BelegPositionsNummerAlternativ)) == 0) // Die alternativen Pos.Nr müssen übernommen werden.
                // normale Texte in der letzten Rechung gibt es nicht
            {
                if (auftrag.Positionen.ToCloneArray().Count(p => p is IArtikelPosition iv &&
                                                                 string.IsNullOrEmpty(
                                                                     iv.BelegPositionsNummerAlternativ)) == 0)
                {
                    // jetzt das erster Problem nlösen,sollte nur in den Rechnungspositionen erfolgen. Sonst vermischt sich alles im HBD
                    List<IPosition> sortierteList = letzteABR.Positionen.ToCloneArray().Where(p => p is ITextPosition).Concat(auftrag.Positionen.ToCloneArray()).OrderBy(p => p.BelegPositionsNummerAlternativ, Comparer<string>.Create(
                        (x, y) =>
                        {
                            // If either value is null, the default string comparer decides, which
                            // puts null before any string.
                            if (x == null || y == null)
                            {
                                return Comparer<string>.Default.Compare(x, y);
                            }
                            var regex = new Regex(@"(\d+|\D+)"); // Regex to split into numeric and non-numeric parts
                            var xParts = regex.Matches(x);
                            var yParts = regex.Matches(y);
                            // Compares part by part: "A2" splits into "A" and "2". A numeric part
                            // too long for int fails TryParse and is compared ordinally.
                            for (int i = 0; i < Math.Min(xParts.Count, yParts.Count); i++)
                            {
                                var xPart = xParts[i].Value;
                                var yPart = yParts[i].Value;
                                int comparison;


                                // Try to convert parts to integers for numeric comparison
                                if (int.TryParse(xPart, out int xNum) && int.TryParse(yPart, out int yNum))
                                {
                                    comparison = xNum.CompareTo(yNum);
                                }
                                else
                                {
                                    comparison = String.Compare(xPart, yPart, StringComparison.Ordinal);
                                }
                                // If the comparison is not zero, return it
                                if (comparison != 0)
                                    return comparison;
                            }

                            // If all parts are equal up to the length of the shorter string, compare by length
                            return xParts.Count.CompareTo(yParts.Count);
                        })).ToList();

                    auftrag.Positionen.Clear();
                    sortierteList.ForEach(pos => auftrag.Positionen.Add(pos));



                    // After sorting, the preliminary-information text is moved to the front and
                    // the closing remark to the end, whatever their alternative numbers were.
                    IPosition Vorabinfo = auftrag.Positionen.ToCloneArray().FirstOrDefault(p =>
                        p is ITextPosition rp &&
                        rp.FormatPositionsTyp == FormatPositionsTyp.Vorabinformation) as ITextPosition;
                    if (Vorabinfo != null)
                    {
                        auftrag.Positionen.Remove(Vorabinfo);
                        auftrag.Positionen.Insert(0, Vorabinfo);
                    }

                    IPosition Schlussbemerkung = auftrag.Positionen.ToCloneArray().FirstOrDefault(p =>
                            p is ITextPosition rp && rp.FormatPositionsTyp == FormatPositionsTyp.Schlussbemerkung) as
                        ITextPosition;
                    if (Schlussbemerkung != null)
                    {
                        auftrag.Positionen.Remove(Schlussbemerkung);
                        auftrag.Positionen.Add(Schlussbemerkung);
                    }

                    // Renumbers every position by its index using the order's step width.
                    Belege.PositionenNeuNummerieren(auftrag.Positionen.ToCloneArray().ToList(),
                        auftrag.PositionsnummernSchrittweite, PosNummerierungsOptionen.NurIndex);
                    neuSortiert = true;
                }
            }

            // Fallback: each normal text of the last ABR is placed in front of the order article
            // that follows it, or appended at the end. All texts are first marked as excluded, and
            // each placed text is marked as included again. The lazy filter and the Contains check
            // therefore skip texts already placed as part of an earlier run.
            if (!neuSortiert && letzteABR.Positionen.ToCloneArray().Count(p => p is ITextPosition positionstext && !positionstext.isDruckPrioText()) > 0)
            {
                //erstmal alles NichtEnthalten;
                letzteABR.Positionen.ToCloneArray().OfType<ITextPosition>().ToList().ForEach(p => p.NichtEnthalten = true);
                //dann sortieren
                foreach (ITextPosition pos in letzteABR.Positionen.ToCloneArray().OfType<ITextPosition>().Where(t => !t.isDruckPrioText() && t.NichtEnthalten))
                {
                    if (auftrag.Positionen.ToCloneArray().ToList().Contains(pos))
                        continue;

                    // nextApos is the first article position after the text in the last ABR; hpos2
                    // is the order position it refers to and serves as the insertion anchor.
                    IArtikelPosition nextApos = letzteABR.Positionen.ToCloneArray().Skip(letzteABR.Positionen.IndexOf(pos) + 1).OfType<IArtikelPosition>().FirstOrDefault();
                    IArtikelPosition hpos2 = nextApos != null
                        ? auftrag.Positionen.ToCloneArray().FirstOrDefault(p => p.ID == nextApos.BestellungsPositionID) as IArtikelPosition
                        : null;
                    // Finds the same text in the order's original positions, comparing plain text
                    // for NurText entries and the Text property otherwise; nextAposInHB is the
                    // article that follows it there, or null when no such text exists.
                    ITextPosition apos2 = ABRPositionen.OfType<ITextPosition>().FirstOrDefault(p =>
                        (p.FormatPositionsTyp == FormatPositionsTyp.NurText &&
                         RichTextConverter.ConvertRtfToText(p.Rtf) ==
                         RichTextConverter.ConvertRtfToText(pos.Rtf))
                        || (p.FormatPositionsTyp != FormatPositionsTyp.NurText && p.Text == pos.Text));
                    int count = ABRPositionen.OfType<ITextPosition>().Count(p =>
                        (p.FormatPositionsTyp == FormatPositionsTyp.NurText &&
                         RichTextConverter.ConvertRtfToText(p.Rtf) ==
                         RichTextConverter.ConvertRtfToText(pos.Rtf))
                        || (p.FormatPositionsTyp != FormatPositionsTyp.NurText && p.Text == pos.Text));
                    IArtikelPosition nextAposInHB = count == 0
                        ? null
                        : ABRPositionen.Skip(ABRPositionen.IndexOf(apos2) + 1).OfType<IArtikelPosition>().FirstOrDefault();

                    // A text is placed only when it is the last thing in the ABR or when its
                    // following article exists in the order; otherwise it is left out.
                    if (nextApos == null || hpos2 != null)
                    {
                        // For a trailing text, the anchor becomes the first original order
                        // position, from the article following that text onward, that is still in
                        // the order.
                        if (nextApos == null && nextAposInHB != null)
                        {
                            IArtikelPosition posLOG = ABRPositionen.OfType<IArtikelPosition>().FirstOrDefault(p => p.ID == nextAposInHB.ID);
                            if (posLOG != null)
                            {
                                IArtikelPosition enableablePos = ABRPositionen.Skip(ABRPositionen.IndexOf(posLOG))
                                    .FirstOrDefault(p => auftrag.Positionen.ToCloneArray().Contains(p)) as IArtikelPosition;
                                if (enableablePos != null)
                                {
                                    hpos2 = enableablePos;
                                }
                            }
                        }

                        // texte is the run of consecutive text positions starting at this text in
                        // the last ABR, so a block of texts moves together.
                        List<ITextPosition> texte = letzteABR.Positionen.ToCloneArray().Skip(letzteABR.Positionen.IndexOf(pos)).TakeWhile(p => p is ITextPosition).OfType<ITextPosition>().ToList();

                        // When the two documents disagree on the next article, only those texts of
                        // the run that also appear in the run starting at the matching text in the
                        // order are kept, and the anchor moves to the order article linked to
                        // nextAposInHB. The i-- compensates for the removal so no entry is
                        // skipped.
                        if (nextApos != null && nextAposInHB != null && nextApos.BestellungsPositionID != nextAposInHB.ID)
                        {
                            //nur die Texte behalten, die im Hauptbeleg vor der nächsten Artikelposition stehen
                            List<ITextPosition> vorherigeTexte = ABRPositionen.Skip(ABRPositionen.IndexOf(apos2))
                                .TakeWhile(p => p is ITextPosition).OfType<ITextPosition>().ToList();
                            for (int i = 0; i < texte.Count; i++)
                            {
                                if (!vorherigeTexte.Any(p =>
                                        RichTextConverter.ConvertRtfToText(p.Rtf) ==
                                        RichTextConverter.ConvertRtfToText(texte[i].Rtf)))
                                {
                                    texte.Remove(texte[i]);
                                    i--;
                                }
                            }

                            if (texte.Count > 0)
                            {
                                IArtikelPosition NeuerNaechsteArtikelPosition =
                                    auftrag.Positionen.ToCloneArray().OfType<IArtikelPosition>().FirstOrDefault(p => p.BestellungsPositionID == nextAposInHB.ID);
                                if (NeuerNaechsteArtikelPosition != null)
                                {
                                    hpos2 = NeuerNaechsteArtikelPosition;
                                }
                            }
                        }

                        // Each still-excluded text is inserted directly before the anchor, or
                        // appended when there is none, and then marked as included.
                        foreach (var tpos in texte.Where(t => !t.isDruckPrioText()))
                        {
                            if (tpos.NichtEnthalten)
                            {
                                if (hpos2 != null)
                                {
                                    auftrag.Positionen.Insert(auftrag.Positionen.IndexOf(hpos2), tpos);
                                }
                                else
                                {
                                    auftrag.Positionen.Add(tpos);
                                }

                                ITextPosition rpos = letzteABR.Positionen.ToCloneArray().OfType<ITextPosition>().FirstOrDefault(p => p == tpos);
                                if (rpos != null)
                                {
                                    rpos.NichtEnthalten = false;
                                }
                            }
                        }
                    }
                }

                // Texte mit GAEB-Hauptposition und DruckPrioText einordnen
                foreach (ITextPosition pos in letzteABR.Positionen.ToCloneArray().OfType<ITextPosition>()
                             .Where(t => !string.IsNullOrEmpty(t.GaebHauptPosNr) || t.isDruckPrioText()))
                {
                    if (pos.FormatPositionsTyp == FormatPositionsTyp.Vorabinformation)
                    {
                        auftrag.Positionen.Insert(0, pos);
                    }
                    else if (pos.FormatPositionsTyp == FormatPositionsTyp.Schlussbemerkung)
                    {
                        auftrag.Positionen.Add(pos);
                    }
                    else
                    {
                        IArtikelPosition hpos =
                            auftrag.Positionen.ToCloneArray().OfType<IArtikelPosition>().FirstOrDefault(p =>
                                p.BelegPositionsNummerAlternativ == pos.GaebHauptPosNr);
                        if (hpos != null)
                        {
                            auftrag.Positionen.MoveTo(pos, auftrag.Positionen.IndexOf(hpos) - 1);
                        }
                    }
                }

                // Renumbers by index after the texts were inserted, as the merge path does.
                Belege.PositionenNeuNummerieren(auftrag.Positionen.ToCloneArray().ToList(),
                    auftrag.PositionsnummernSchrittweite, PosNummerierungsOptionen.NurIndex);
            }

            // If the last ABR was a purchase document the result is typed GutschriftEK, otherwise
            // Eingangsrechnung, and it always gets the Abschlagsrechnung key.
            auftrag.BelegTyp = istAmbEinkaufbeleg
                ? BelegTyp.GutschriftEK
                : BelegTyp.Eingangsrechnung;
            auftrag.TypSchlüssel = TypSchlüssel.Abschlagsrechnung; // als A(bschlag für den GAEB exakt)FO speichern
            ReturnListe.Add(auftrag);

            return ReturnListe;
        }

        /// <summary>
        /// Checks every stored purchase invoice whose type key is in TSR_SRE, in ascending ID
        /// order. For each position, the final-invoice price and settled quantity are recomputed
        /// from the earlier documents via ABRUndStornobelege and written back on mismatch.
        /// Documents with warnings then get their header totals checked. All updates run in one
        /// transaction, and any exception rolls them back and is rethrown. Returns only documents
        /// that ended up with a warning.
        /// </summary>
        public static List<IBeleg> GAEBKorrektur()
        {
            List<IBeleg> lst = new List<IBeleg>();

            DbConnection DB = DbConnection.Current;

            string SQL = "SELECT DISTINCT eb.BelegID\n FROM einkaufbeleg eb\n" +
                         string.Format(" WHERE eb.Belegtyp={0}",
                             BelegTypen.Einkaufsrechnung) + " AND eb.eTypSchluessel IN(" + TypSchlüsselHelper.TSR_SRE +
                         ") ORDER BY eb.BelegID ASC";
            try
            {
                DB.BeginTransaction_OBSOLETE();
                using (DataReaderEx hol = DB.getResultReaderEx(SQL))
                {
                    while (hol.Read())
                    {
                        int id = hol.GetInt32("BelegID");
                        bool error = false;
                        Beleg_aus_DB ie;
                        ie = new Beleg_aus_DB(id, false, 0);
                        // A warning already present after UpdateStats is remembered in error;
                        // later this triggers a full reload and save of the document.
                        ie.UpdateStats(true);
                        if (!string.IsNullOrEmpty(ie.WarningMessage))
                        {
                            error = true;
                        }

                        // Only the first main document ID is used for the lookup below.
                        int[] BHs = Belegdruck.GetHautbelegIDs(ie);
                        string SQLSave = "";
                        foreach (IArtikelPosition pos in ie.ArtikelPositionen)
                        {
                            ZephirDataTable ZDT;
                            decimal summe = 0;
                            decimal menge = 0;
                            // Called per position, with ABR false, so only documents with lower
                            // IDs are summed and the invoice being checked is left out.
                            foreach (var row in ABRUndStornobelege(ie.ID, ie.BelegDatum, BHs[0],
                                                 out ZDT, pos.BestellungsPositionID.ToString(),
                                                 pos.VorgängerPositionID.ToString(),
                                                 false, false, true, false, false))
                            {
                                menge += row.Value.Menge;
                                summe += row.Value.GesamtpreisNetto;
                            }

                            // The final-invoice price is the position's total minus the net values
                            // of all earlier documents: 1000 with earlier nets 300 and 400 gives
                            // 300.
                            summe = pos.GesamtPreis - summe;
                            if (summe != pos.GesamtPreisGaeb)
                            {
                                ie.AddWarning(Sprachtools.Translate(
                                        "Pos {0}: Schlussrechnungspreis {1} stimmt nicht überein mit dem Schlussrechnungspreis aus den Abschlägen {2}.",
                                        pos.BelegPositionsNummerAlternativGaeb, pos.GesamtPreisGaeb, summe),
                                    KonsistenzFehlerTyp.Anderes);
                                pos.GesamtPreisGaeb = summe;
                                SQLSave = "UPDATE einkaufartikelpositionen SET fpGesamtpreisSchlussrechnung =" +
                                          DbTools.ValueToDBValue(summe) + " WHERE EinkaufArtikelPositionenID =" +
                                          pos.ID.ToString();
                                DB.nonquery(SQLSave);
                            }

                            if (menge != pos.Abschlagsmenge)
                            {
                                ie.AddWarning(Sprachtools.Translate(
                                        "Pos {0}: Abschlagsmenge {1} stimmt nicht überein mit der Gesamtmenge {2} aus den Abschlägen.",
                                        pos.BelegPositionsNummerAlternativGaeb, pos.Abschlagsmenge, menge),
                                    KonsistenzFehlerTyp.Anderes);
                                pos.Abschlagsmenge = menge;
                                SQLSave = "UPDATE einkaufartikelpositionen SET fpAbschlagMenge =" +
                                          DbTools.ValueToDBValue(menge) + " WHERE EinkaufArtikelPositionenID =" +
                                          pos.ID.ToString();
                                DB.nonquery(SQLSave);
                            }
                        }

                        // Header totals are only recomputed for documents that have a warning,
                        // either from UpdateStats or from the position checks above.
                        if (!string.IsNullOrEmpty(ie.WarningMessage))
                        {
                            // Nettowert aus den Abschlägen ermitteln 
                            BelegStatistik Statistik = ie.GesamtWerteAktualisieren_BW(ie.ArtikelPositionen.Items,
                                ie.BelegRabatt, ie.EnergiekostenZuschlag,
                                ie.Steuerschlüssel, false);
                            if (Statistik.NettoGesamtWertGaeb != ie.NettoGesamtWertGaeb)
                            {
                                ie.AddWarning(Sprachtools.Translate(
                                        "Belegkopfschlussrechnungsbetrag(netto) {0} stimmt nicht überein mit dem Schlussrechnungspreis {1} errechnet aus den Abschlägen.",
                                        ie.NettoGesamtWertGaeb, Statistik.NettoGesamtWertGaeb),
                                    KonsistenzFehlerTyp.Anderes);

                                ie.NettoGesamtWertGaeb = Statistik.NettoGesamtWertGaeb;
                                SQLSave = "UPDATE einkaufbeleg SET fpGesamtwertSchlussrechnung =" +
                                          DbTools.ValueToDBValue(ie.NettoGesamtWertGaeb) + " WHERE BelegID =" + ie.ID;
                                DB.nonquery(SQLSave);
                            }

                            if (Statistik.SteuerBetragGaeb != ie.SteuerBetragGaeb)
                            {
                                ie.AddWarning(Sprachtools.Translate(
                                    "Belegkopfsteuerbetrag {0} stimmt nicht überein mit dem Steuerbetrag {1} errechnet aus den Abschlägen.",
                                    ie.SteuerBetragGaeb, Statistik.SteuerBetragGaeb), KonsistenzFehlerTyp.Anderes);
                                ie.SteuerBetragGaeb = Statistik.SteuerBetragGaeb;
                                SQLSave = "UPDATE einkaufbeleg SET fpSteuerBetragSchlussrechnung =" +
                                          DbTools.ValueToDBValue(ie.SteuerBetragGaeb) + " WHERE BelegID =" + ie.ID;
                                DB.nonquery(SQLSave);
                            }

                            if (error)
                            {
                                // A document that already had a warning when loaded is loaded
                                // again through the controller and saved in edit mode.
                                // LeaveEditmode runs in finally, so edit mode is left even if
                                // saving throws.
                                BelegBase bb = BelegController.CreateBelegControllerStrong().Lade_Beleg(id, false);
                                try
                                {
                                    bb.UpdateStats(false);
                                    bb.QueryEditmode();
                                    bb.Save();
                                }
                                catch (ApplicationException exc)
                                {
                                    throw exc;
                                }
                                finally
                                {
                                    bb.LeaveEditmode();
                                }
                            }

                            lst.Add(ie);
                        }
                    }

                    // The commit comes only after every invoice has been processed, so a failure
                    // on any one rolls back the updates of all of them.
                    DB.Commit_OBSOLETE();
                }
            }
            catch (Exception exc)
            {
                DB.Rollback_OBSOLETE();
                throw exc;
            }

            return lst;
        }

        /// <summary>
        /// Static, so one list is shared by every caller in the process.
        /// </summary>
        public static List<int> Sperrbelege = new List<int>();
    }
}
