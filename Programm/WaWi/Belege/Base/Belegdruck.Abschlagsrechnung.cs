/*
 * Builds the data set for printing an invoice's summary and deduction lines: a table named "Rows"
 * in a DataSet "ABR". Rows from GaebSupport for the earlier invoices are read in two passes over
 * the same ZephirDataTable. The first pass normalises net and gross values and totals the current
 * document's amounts per tax-key slot. Those totals become the summary rows, followed by a
 * separator row. The second pass adds negative deduction rows, with a tooltip row, for each
 * earlier document. The method reads the class fields beleg and dbConn, and it changes
 * nettoGesamtWertGaebOhneRabatt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DatabaseLibrary;
using WaWi.Artikel;
using WaWi.Belege;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WaWi.Belege.Base
{
    public partial class Belegdruck
    {
        private DataSet GeneriereDatenFürABR(int HauptbelegID, int BelegID, ZephirDate Belegdatum)
        {
            // Filled through the out parameter of the GaebSupport call below, and walked as a
            // cursor by First/Next/EOF in three separate loops.
            ZephirDataTable zdtABR;
            DataSet dataSetABR = new DataSet("ABR");
            // Column order matters: every Rows.Add below passes values in this order: label, net,
            // net without discount, discount, tax, tax rate, gross, eFlag, last payment date.
            DataTable dataTableRuecksaetze = dataSetABR.Tables.Add("Rows");
            dataTableRuecksaetze.Columns.Add("aBezeichnung", typeof(string));
            dataTableRuecksaetze.Columns.Add("fpNettoWert", typeof(decimal));
            dataTableRuecksaetze.Columns.Add("fpNettoWertOhneRabatt", typeof(decimal));
            dataTableRuecksaetze.Columns.Add("fpRabatt", typeof(decimal));
            dataTableRuecksaetze.Columns.Add("fpSteuerWert", typeof(decimal));
            dataTableRuecksaetze.Columns.Add("fpSteuerPrz", typeof(decimal));
            dataTableRuecksaetze.Columns.Add("fpBrutto", typeof(decimal));
            dataTableRuecksaetze.Columns.Add("eFlag", typeof(byte));
            dataTableRuecksaetze.Columns.Add("dateLetzteZahlung", typeof(DateTime));
            // The filtered set is tried first. If it is empty, or the current document is an
            // Abschlagsrechnung, the unfiltered variant is used instead, and it replaces both the
            // dictionary and zdtABR.
            Dictionary<int, GaebPosition> ABR_GAEB = GaebSupport.ABRUndStornobelegeGefiltert(BelegID, Belegdatum, HauptbelegID, out zdtABR, false, false, true);
            if (ABR_GAEB.Count == 0 || beleg.TypSchlüssel == TypSchlüssel.Abschlagsrechnung)
            {
                ABR_GAEB = GaebSupport.ABRUndStornobelege(BelegID, Belegdatum, HauptbelegID, out zdtABR, "0", "0", false, false, true);
            }

            decimal fpSteuerWert1, fpSteuerWert2, fpSteuerWert3, fpNettoWert, fpGesamtpreis;
            bool blnFirst = true;
            // Despite its name, isTSR is true when the current document's type key is
            // Abschlagsrechnung, and every isTSR branch below follows that meaning.
            bool isTSR = beleg.TypSchlüssel == TypSchlüssel.Abschlagsrechnung;
            int iCntABR = 0;

            if (isTSR)
            {
                int ordBN = zdtABR.TryGetOrdinal("Belegnummer");
                // Only neighbouring rows with equal Belegnummer are merged. The i-- makes the next
                // iteration compare the same row against its new neighbour, so a run of three
                // equal numbers shrinks to one row.
                for (int i = 0; i < zdtABR.RowCount - 1; i++)
                {
                    if (zdtABR.HasField("Belegnummer") && zdtABR.Tabelle[i][ordBN].Equals(zdtABR.Tabelle[i + 1][ordBN]))
                    {
                        zdtABR.RemoveRow(i + 1);
                        i--;
                    }
                }
            }


            // First pass: each row is normalised in place before the totals and the second pass
            // read it.
            zdtABR.First();
            while (!zdtABR.EOF)
            {
                // Rows that have a fpGesamtpreis column get their tax computed as rate × value /
                // 100, for example 19 × 1000 / 100 = 190. Other rows use the stored per-slot tax
                // amounts.
                decimal fpWert = (zdtABR.HasField("fpGesamtpreis") ? zdtABR.GetDecimal("fpGesamtpreis") : zdtABR.GetDecimal("fpGesamtwert"));
                fpSteuerWert1 = (zdtABR.HasField("fpGesamtpreis") ? zdtABR.GetNullsafeDecimal("fpSteuersatz1") * fpWert / 100 : zdtABR.GetNullsafeDecimal("fpStSchlSteuerbetrag1"));
                fpSteuerWert2 = (zdtABR.HasField("fpGesamtpreis") ? zdtABR.GetNullsafeDecimal("fpSteuersatz2") * fpWert / 100 : zdtABR.GetNullsafeDecimal("fpStSchlSteuerbetrag2"));
                fpSteuerWert3 = (zdtABR.HasField("fpGesamtpreis") ? zdtABR.GetNullsafeDecimal("fpSteuersatz3") * fpWert / 100 : zdtABR.GetNullsafeDecimal("fpStSchlSteuerbetrag3"));


                // Teilschlussrechnung rows are only counted. The count decides below whether any
                // plain advance invoices remain to deduct.
                if (zdtABR.GetInt32("eTypSchluessel") == (int)TypSchlüssel.Teilschlussrechnung)
                {
                    iCntABR++;
                }
                else if (zdtABR.GetBoolean("eBruttoNetto"))
                {
                    zdtABR["fpGesamtwert2"] = (fpWert + fpSteuerWert1 + fpSteuerWert2 + fpSteuerWert3);
                }
                else
                {
                    // For gross documents the stored value is taken as gross. With fpWert 1000 and
                    // taxes 190, fpGesamtwert becomes 810 and fpGesamtwert2 stays 1000. The second
                    // pass reads this overwritten fpGesamtwert.
                    decimal dummy = fpWert;
                    zdtABR["fpGesamtwert"] = (dummy - fpSteuerWert1 - fpSteuerWert2 - fpSteuerWert3);
                    zdtABR["fpGesamtwert2"] = (dummy);
                }
                zdtABR.Next();
            }

            // Each array has one entry per tax-key slot 0–2 of the current document. The index
            // matches beleg.Steuerschlüssel.
            decimal[] dblSummeWertNetto = new decimal[3];
            decimal[] dblSummeWertNettoOhneRabatt = new decimal[3];
            decimal[] dblSummeWertBrutto = new decimal[3];
            decimal[] dblSummeSteuerbetrag = new decimal[3];
            decimal[] dblSummeWertNetto2 = new decimal[3];
            decimal[] dblSummeWertBrutto2 = new decimal[3];

            for (int i = 0, loopTo = 2; i <= loopTo; i++)
            {
                dblSummeWertNetto2[i] = beleg.SteuerschlüsselGesamtWertNetto[i];
                dblSummeWertBrutto2[i] = beleg.SteuerschlüsselGesamtWertBrutto[i];
            }

            // With a document discount and exactly one entry in ABR_GAEB, the gross totals are
            // scaled back to their value before discount. Example: 900 with a 10% discount gives
            // 900 × 100 / 90 = 1000.
            if (isTSR && ABR_GAEB.Count == 1 && beleg.BelegRabatt > decimal.Zero)
            {
                for (int i = 0; i <= 2; i++)
                {
                    dblSummeWertBrutto2[i] = dblSummeWertBrutto2[i] * 100 / (100 - beleg.BelegRabatt);
                }
            }

            for (int i = 0, loopTo1 = 2; i <= loopTo1; i++)
            {
                dblSummeWertNetto[i] = dblSummeWertNetto2[i];
                dblSummeSteuerbetrag[i] = beleg.SteuerschlüsselSteuerBetrag[i];
                dblSummeWertBrutto[i] = dblSummeWertBrutto2[i];
            }

            // Only normal, non-alternative article positions count. Their undiscounted prices are
            // summed per tax slot and also added to the class field nettoGesamtWertGaebOhneRabatt,
            // which the second pass reduces again.
            foreach (IArtikelPosition ap in beleg.Positionen.ToCloneArray().Where((p) => p is IArtikelPosition))
            {
                if (ap.AlternativPosition == AlternativPosition.Normal)
                {
                    int iIdx = PositionsToolkit.StSchlIndex(ap.Steuerschlüssel, beleg.Steuerschlüssel);
                    dblSummeWertNettoOhneRabatt[iIdx] += ap.GesamtPreis;
                    nettoGesamtWertGaebOhneRabatt += ap.GesamtPreis;
                }
            }

            if (isTSR)
            {
                // The earlier documents' per-slot amounts are added to the current totals.
                // awUmlage holds the last Belegnummer handled, so consecutive rows of the same
                // document are added only once. Rows of the current document itself are skipped.
                zdtABR.First();
                string awUmlage = "";
                while (!zdtABR.EOF)
                {
                    if (zdtABR.GetInt32("BelegID") != beleg.ID && awUmlage != zdtABR.GetString("BelegNummer"))
                    {
                        awUmlage = zdtABR.GetString("BelegNummer");
                        decimal dblStSchlSatzBeleg = decimal.MinusOne, dblStSchlSatzAlt = decimal.MinusOne;
                        // Slots 1–3 of the row are matched to the current document's tax keys by
                        // equal, non-negative rate. If no key matches, the amount goes into the
                        // slot with the same position (i - 1).
                        for (int i = 1; i < 4; i++)
                        {
                            if (!zdtABR.IsDBNull("fpSteuersatz" + i))
                            {
                                bool blnFound = false;
                                dblStSchlSatzAlt = decimal.MinusOne;
                                dblStSchlSatzBeleg = zdtABR.GetDecimal("fpSteuersatz" + i);
                                for (int j = 0; j < 3; j++)
                                {
                                    dblStSchlSatzAlt = beleg.Steuerschlüssel[j] is null ? decimal.MinusOne : beleg.Steuerschlüssel[j].Steuersatz;

                                    if (dblStSchlSatzBeleg == dblStSchlSatzAlt && dblStSchlSatzBeleg >= decimal.Zero)
                                    {
                                        dblSummeWertNetto[j] += zdtABR.GetDecimal("fpStSchlWert" + i);
                                        dblSummeWertNettoOhneRabatt[j] += zdtABR.GetDecimal("fpStSchlWert" + i);
                                        dblSummeSteuerbetrag[j] += zdtABR.GetDecimal("fpStSchlSteuerbetrag" + i);
                                        // Gross is rebuilt here as net plus tax from the row, not
                                        // taken from a stored gross value.
                                        dblSummeWertBrutto[j] += zdtABR.GetDecimal("fpStSchlWert" + i) + zdtABR.GetDecimal("fpStSchlSteuerbetrag" + i);
                                        blnFound = true;
                                        break;
                                    }
                                }

                                if (!blnFound)
                                {
                                    dblSummeWertNetto[i - 1] += zdtABR.GetDecimal("fpStSchlWert" + i);
                                    dblSummeWertNettoOhneRabatt[i - 1] += zdtABR.GetDecimal("fpStSchlWert" + i);
                                    dblSummeSteuerbetrag[i - 1] += zdtABR.GetDecimal("fpStSchlSteuerbetrag" + i);
                                    dblSummeWertBrutto[i - 1] += zdtABR.GetDecimal("fpStSchlWert" + i) + zdtABR.GetDecimal("fpStSchlSteuerbetrag" + i);
                                }
                            }
                        }
                    }
                    zdtABR.Next();
                }
            }

            // One summary row is written per tax key that is set. Only the first row gets a label:
            // Schlussrechnung, Teilschlussrechnung, or otherwise Abschlagsbetrag. eFlag is 1 for
            // these rows.
            for (int i = 0; i <= 2; i++)
            {
                if (!(beleg.Steuerschlüssel[i] is null))
                {
                    dataTableRuecksaetze.Rows.Add([blnFirst
                        ? beleg.TypSchlüssel == TypSchlüssel.Schlussrechnung
                        ? Sprachtools.Translate("Schlussrechnungsbetrag")
                        : beleg.TypSchlüssel == TypSchlüssel.Teilschlussrechnung
                        ? Sprachtools.Translate("Teilschlussrechnungsbetrag")
                        : Sprachtools.Translate("Abschlagsbetrag")
                        : "", dblSummeWertNetto[i], dblSummeWertNettoOhneRabatt[i], beleg.BelegRabatt, dblSummeSteuerbetrag[i], beleg.Steuerschlüssel[i].Steuersatz, dblSummeWertBrutto[i], 1]);
                    blnFirst = false;
                }
            }

            // This separator row reads "abzüglich" when zdtABR has any rows besides the counted
            // Teilschlussrechnungen. Otherwise it states that no advance invoice exists. All
            // numeric values are zero.
            dataTableRuecksaetze.Rows.Add([zdtABR.RowCount - iCntABR > 0 ? Sprachtools.Translate("abzüglich") : Sprachtools.Translate("(keine Abschlagsrechnung vorhanden)"), 0, 0, 0, 0, 0, 0]);

            zdtABR.First();
            // First throws when every main document is a call-off document, because the predicate
            // then matches nothing.
            var Hauptbeleg = beleg.HauptBelege.Belege.First((b) => !BelegTypen.IstAbrufbeleg(b.BelegTyp));
            IList belegeFüreponMaßnahme = DbConnection.Current.getmore(BelegSuche.FolgeBelegeQuery(Hauptbeleg.ID, true, $"b.eTypSchluessel = {(int)TypSchlüssel.Teilschlussrechnung}", false));
            List<Dictionary<int, GaebPosition>> ABRs = new();
            // ABRs is filled in the same order as belegeFüreponMaßnahme, so the same index in both
            // lists refers to the same Teilschlussrechnung. Later lookups use index 32 of each
            // result row as the document ID.
            belegeFüreponMaßnahme.ZuListe<ArrayList>().ForEach(TSR =>
            {
                ABRs.Add(GaebSupport.ABRUndStornobelegeGefiltert((int)TSR[32], Belegdatum, Hauptbeleg.ID, out ZephirDataTable _ab, false, false, true));
            });

            // Second pass: the cursor was rewound above, and each earlier document now yields one
            // deduction row per tax slot that has a rate.
            while (!zdtABR.EOF)
            {
                List<decimal> Steuerbetraege = new();
                List<decimal> SteuerbetraegeBeleg = new();

                decimal fpWert = (zdtABR.HasField("fpGesamtpreis") ? zdtABR.GetDecimal("fpGesamtpreis") : zdtABR.GetDecimal("fpGesamtwert"));
                fpSteuerWert1 = (zdtABR.HasField("fpGesamtpreis") ? zdtABR.GetNullsafeDecimal("fpSteuersatz1") * fpWert / 100 : zdtABR.GetNullsafeDecimal("fpStSchlSteuerbetrag1"));
                fpSteuerWert2 = (zdtABR.HasField("fpGesamtpreis") ? zdtABR.GetNullsafeDecimal("fpSteuersatz2") * fpWert / 100 : zdtABR.GetNullsafeDecimal("fpStSchlSteuerbetrag2"));
                fpSteuerWert3 = (zdtABR.HasField("fpGesamtpreis") ? zdtABR.GetNullsafeDecimal("fpSteuersatz3") * fpWert / 100 : zdtABR.GetNullsafeDecimal("fpStSchlSteuerbetrag3"));

                Steuerbetraege.AddRange([fpSteuerWert1, fpSteuerWert2, fpSteuerWert3]);

                // fpWert2 is the value after the row's own discount. Example: 1000 with fpRabatt
                // 10 gives 900, and at 19% tax the discounted tax is 171. Rows without
                // fpGesamtpreis keep their stored tax amounts.
                decimal fpWert2 = (zdtABR.HasField("fpGesamtpreis") ? (zdtABR.GetDecimal("fpGesamtpreis") * (100 - zdtABR.GetDecimal("fpRabatt")) / 100) : (zdtABR.GetDecimal("fpGesamtwert") * (100 - zdtABR.GetDecimal("fpRabatt")) / 100));

                fpSteuerWert1 = (zdtABR.HasField("fpGesamtpreis") ? zdtABR.GetNullsafeDecimal("fpSteuersatz1") * fpWert2 / 100 : zdtABR.GetNullsafeDecimal("fpStSchlSteuerbetrag1"));
                fpSteuerWert2 = (zdtABR.HasField("fpGesamtpreis") ? zdtABR.GetNullsafeDecimal("fpSteuersatz2") * fpWert2 / 100 : zdtABR.GetNullsafeDecimal("fpStSchlSteuerbetrag2"));
                fpSteuerWert3 = (zdtABR.HasField("fpGesamtpreis") ? zdtABR.GetNullsafeDecimal("fpSteuersatz3") * fpWert2 / 100 : zdtABR.GetNullsafeDecimal("fpStSchlSteuerbetrag3"));

                SteuerbetraegeBeleg.AddRange([fpSteuerWert1, fpSteuerWert2, fpSteuerWert3]);

                fpNettoWert = zdtABR.GetDecimal("fpGesamtwert");
                fpGesamtpreis = (zdtABR.HasField("fpGesamtpreis") ? zdtABR.GetDecimal("fpGesamtpreis") : decimal.Zero);
                decimal fpRabatt = zdtABR.GetDecimal("fpRabatt");
                // This reverses the discount on the net value, for example 900 × 100 / 90 = 1000.
                // A discount of exactly 100 throws DivideByZeroException.
                decimal fpNettoWertOhneRabatt = fpNettoWert * 100 / (100 - fpRabatt);

                // keinAbschlag is true when the Abschlagswert values already booked against this
                // row's document in ABR_GAEB reach its net value.
                bool keinAbschlag = ABR_GAEB.Values.Where((v) => v.ABRBelegID == zdtABR.GetInt32("BelegID")).Sum((pos) => pos.Abschlagswert) >= fpNettoWert;


                blnFirst = true;
                // The value written to eFlag: 3 marks a row from a Teilschlussrechnung and 2 marks
                // any other row, while the summary rows use 1.
                int indexZdtTSR = zdtABR.GetInt32("eTypSchluessel") == (int)TypSchlüssel.Teilschlussrechnung ? 3 : 2;

                ZephirDate dateLetzteZahlung = zdtABR.GetZephirDate("dateLetzteZahlung");

                nettoGesamtWertGaebOhneRabatt -= fpWert;

                // Position-based billing is shown only for rows with a position price different
                // from their net value. The row must not be fully deducted, the current document
                // must be a partial or final invoice, and the source document must not be a
                // cancellation. The last check loads the document header once per row.
                bool abrechnungVonPos = zdtABR.HasField("fpGesamtpreis") && fpNettoWert != fpGesamtpreis && !keinAbschlag && (TypSchlüssel.Teilschlussrechnung == beleg.TypSchlüssel || TypSchlüssel.Schlussrechnung == beleg.TypSchlüssel) && !BelegTypen.IstStornobeleg(BelegController.BelegKopfLaden(zdtABR.GetInt32("BelegID")).BelegTyp);

                for (int i = 1; i < 4; i++)
                {
                    if (!zdtABR.IsDBNull("fpSteuersatz" + i))
                    {
                        if (abrechnungVonPos)
                        {
                            dataTableRuecksaetze.Rows.Add([blnFirst
                            ? $"{zdtABR.GetString("Belegnummer")} ({Sprachtools.Translate("Nettobetrag")}: {fpNettoWert})"
                            : ""]);
                            // All amounts are negative because they are deducted from the summary
                            // above. The net column holds the discounted share and the second
                            // column holds the undiscounted value.
                            dataTableRuecksaetze.Rows.Add([blnFirst ? Sprachtools.Translate("Anteil dieser Rechnungspositionen") : "", -fpWert2, -fpWert, fpRabatt, -SteuerbetraegeBeleg[i - 1], zdtABR.GetDecimal("fpSteuersatz" + i), -fpWert2 - SteuerbetraegeBeleg[i - 1], indexZdtTSR, dateLetzteZahlung != null ? dateLetzteZahlung.Datum : null]);

                            string tooltipSteuer1 = "";
                            string tooltipText1 = "";
                            string tooltipSteuern = $"({Sprachtools.Translate("Anteil")})";
                            string netto = $"({Sprachtools.Translate("Netto")}:";
                            string balance = Sprachtools.Translate("Verbleibend") + ":";
                            string balanceTOOLTIP = $"({Sprachtools.Translate("Haben")}:";
                            int aktTSR = 0;

                            // aktTSR is the current document's 1-based position among the
                            // Teilschlussrechnungen, or 0 if it is not among them.
                            foreach (ArrayList belege in belegeFüreponMaßnahme)
                            {
                                if ((int)belege[32] == beleg.ID)
                                {
                                    aktTSR = belegeFüreponMaßnahme.IndexOf(belege) + 1;
                                    break;
                                }
                            }

                            // A Schlussrechnung is treated as the second stage. Its own ABR set
                            // and query row are appended together, so the two lists keep matching
                            // indexes.
                            if (beleg.TypSchlüssel == TypSchlüssel.Schlussrechnung)
                            {
                                aktTSR = 2;
                                ABRs.Add(GaebSupport.ABRUndStornobelegeGefiltert(beleg.ID, Belegdatum, Hauptbeleg.ID, out ZephirDataTable _ab, false, false, true));
                                belegeFüreponMaßnahme.Add(DbConnection.Current.getmore(BelegSuche.FolgeBelegeQuery(Hauptbeleg.ID, true, $"b.eTypSchluessel = {(int)TypSchlüssel.Schlussrechnung}", false))[0]);
                            }

                            tooltipSteuer1 = balanceTOOLTIP + " ";
                            tooltipText1 = tooltipText1 + netto + " ";

                            int nks = beleg.NksBelegwährung;
                            // For the first partial invoice the balance is net minus share, for
                            // example 1000 - 900 = 100.
                            if (aktTSR == 1)
                            {
                                tooltipText1 += Format.SetNks(fpNettoWert, nks) + " - " + Format.SetNks(fpWert2, nks) + " " + tooltipSteuern + " = " + balance + " " + Format.SetNks(fpNettoWert - fpWert2, nks) + ")";
                                tooltipSteuer1 += $"{fpNettoWert} - {fpWert2} {tooltipSteuern} = {fpNettoWert - fpWert2})";
                            }
                            else if (aktTSR > 1)
                            {
                                int l = 1;
                                List<decimal> ListeAbzug = new();
                                // Only the ABR sets up to the current stage are searched, for
                                // positions of this row's document. The current document's own set
                                // is excluded through column 32.
                                foreach (Dictionary<int, GaebPosition> TSR in ABRs.Where((b) => ABRs.IndexOf(b) + 1 <= aktTSR))
                                {
                                    foreach (GaebPosition position in from v in TSR.Values
                                                                      where v.ABRBelegID == zdtABR.GetInt32("belegid") || v.BelegNummerText == zdtABR.GetString("belegnummer")
                                                                      select v)
                                    {
                                        decimal Wert = dbConn.getScalar("SELECT fpGesamtwert FROM einkaufbeleg WHERE BelegID=@BelegID", new Parameter("@BelegID", position.ABRBelegID)).ToNullsafeDecimal();
                                        ArrayList x = belegeFüreponMaßnahme[ABRs.IndexOf(TSR)] as ArrayList;
                                        if (!(Wert == position.Abschlagswert) && zdtABR.GetInt32("belegid") == position.ABRBelegID && (int)x[32] != beleg.ID)
                                        {
                                            decimal erg;
                                            // The first match contributes the document value minus
                                            // its Abschlagswert, and later matches contribute just
                                            // their Abschlagswert. Example: 1000 - 300 gives 700,
                                            // then 200.
                                            if (l == 1)
                                            {
                                                l++;
                                                tooltipText1 += Format.SetNks(Wert, nks) + " - " + Format.SetNks(position.Abschlagswert, nks) + " ";
                                                erg = Wert - position.Abschlagswert;
                                            }
                                            else
                                            {
                                                tooltipText1 += "- " + Format.SetNks(position.Abschlagswert, nks) + " ";
                                                erg = position.Abschlagswert;
                                            }
                                            tooltipText1 += "(" + Sprachtools.Translate("aus") + " ";
                                            tooltipText1 += $"{ABRs.IndexOf(TSR) + 1}. {BelegTypen.ReKürzel[(int)beleg.TypSchlüssel]} {x[1]}) ";
                                            ListeAbzug.Add(erg);
                                        }
                                    }
                                }

                                if (beleg.TypSchlüssel == TypSchlüssel.Schlussrechnung)
                                {
                                    // A final invoice with no earlier deductions starts from the
                                    // full net value instead.
                                    if (ListeAbzug.Count == 0)
                                    {
                                        ListeAbzug.Add(fpNettoWert);
                                    }
                                }
                                ListeAbzug.Add(fpWert2);

                                // Wert2 is the first entry minus all later ones. With the list
                                // [700, 200, 150], where 150 is fpWert2, the result is 700 - 200 -
                                // 150 = 350.
                                decimal Wert2 = ListeAbzug[0];
                                foreach (decimal z in ListeAbzug.Skip(1))
                                {
                                    Wert2 -= z;
                                }

                                // The displayed starting value is Wert2 plus fpWert2, so the
                                // "minus share equals balance" line adds up.
                                tooltipSteuer1 += $"{Wert2 + fpWert2} ";
                                if (tooltipText1 == netto + " ")
                                {
                                    tooltipText1 += Format.SetNks(fpNettoWert, nks) + " ";
                                }
                                tooltipSteuer1 += $"- {fpWert2} {tooltipSteuern} = {Wert2})";
                                tooltipText1 += "- " + Format.SetNks(fpWert2, nks) + " " + tooltipSteuern + " = " + balance + " " + Format.SetNks(Wert2, nks) + ")";
                            }

                            // The tooltip row fills only the label column. When aktTSR is 0, it
                            // holds only the opening prefix.
                            dataTableRuecksaetze.Rows.Add([blnFirst ? tooltipSteuer1 : ""]);
                        }
                        else
                        {
                            // When isTSR is true, the net column is the discounted fpGesamtpreis
                            // and tax is rate × fpGesamtwert / 100. Gross is the negative sum of
                            // the undiscounted net and that tax. Otherwise the discounted values
                            // from above are used.
                            dataTableRuecksaetze.Rows.Add([blnFirst ? zdtABR.GetString("Belegnummer") ?? "" : "", isTSR ? -zdtABR.GetDecimal("fpGesamtpreis") * (100 - zdtABR.GetDecimal("fpRabatt")) / 100 : -fpWert2, isTSR ? -fpNettoWertOhneRabatt : -fpWert, fpRabatt, isTSR ? -zdtABR.GetNullsafeDecimal("fpSteuersatz" + i) * zdtABR.GetDecimal("fpGesamtwert") / 100 : -SteuerbetraegeBeleg[i - 1], zdtABR.GetDecimal("fpSteuersatz" + i), -(isTSR ? fpNettoWertOhneRabatt : fpWert2) - (isTSR ? zdtABR.GetNullsafeDecimal("fpSteuersatz" + i) * zdtABR.GetDecimal("fpGesamtwert") / 100 : SteuerbetraegeBeleg[i - 1]), indexZdtTSR, dateLetzteZahlung != null ? dateLetzteZahlung.Datum : null]);
                        }
                        blnFirst = false;
                    }
                }
                zdtABR.Next();
            }
            // The same DataSet instance is handed to CombineDataSetForABRDruck and then returned.
            CombineDataSetForABRDruck(dataSetABR);
            return dataSetABR;
        }
    }
}
