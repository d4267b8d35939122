/*
 * Scores one customer's order positions against a list of rating criteria and assigns the
 * resulting total to a rating band. The constructor does all the work: it copies the criteria,
 * walks every document list per order position once for each criterion, and sorts base position
 * IDs into buckets according to the criterion's Merkmalart (Werktreue, Termintreue, Mengentreue).
 * Bucket sizes become counts and points on each criterion's values, matched by value ID. The
 * summed score then selects a visible interval. The timing buckets are shared across criteria, so
 * the Mengentreue criterion reads what a Termintreue criterion filled in earlier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daten.Wawi.Geschäftspartner.Kundenbewertung;
using Mgmt.Kalender;
using DatabaseLibrary;
using Tools;
using WaWi.Artikel.Auswertung;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Belege;
using Merkmalart = WaWi.Artikel.Auswertung.AbcAnalyse.Merkmalart;

namespace WaWi.Geschäftspartner.Kundenbewertung
{
    public class KundenbewertungsDatensatz
    {
        /// <summary>
        /// Set at the end of the constructor; stays null when no interval is visible.
        /// </summary>
        public Kundenbewertungsintervalle AnalyseIntervall;
        /// <summary>
        /// Starts at 0 and accumulates each criterion's AnalyseGesamtergebnis.
        /// </summary>
        public decimal AnalyseGesamtPunktzahl;
        /// <summary>
        /// KundenID and the supplier fields come from the first record of the first document list
        /// and keep their defaults when the dictionary is empty.
        /// </summary>
        public int KundenID;
        public int Lieferantennummer;
        public string Lieferantenbezeichnung1;
        public string Lieferatenbezeichnung2;
        private List<Kundenbewertungsmerkmal> merkmalliste = new List<Kundenbewertungsmerkmal>();
        public List<Kundenbewertungsmerkmal> Merkmalliste
        {
            get { return merkmalliste; }
        }
        private List<Kundenbewertungsintervalle> intervallliste = new List<Kundenbewertungsintervalle>();
        /// <summary>
        /// Keyed per order position; the constructor stores the caller's dictionary itself rather
        /// than a copy, as it does with the interval list.
        /// </summary>
        private Dictionary<int, List<BelegDaten>> beleglisteJeBestellPos = new Dictionary<int, List<BelegDaten>>();
        public Dictionary<int, List<BelegDaten>> BeleglisteJeBestellPos
        {
            get { return beleglisteJeBestellPos; }
        }

        /// <summary>
        /// Joins the number and the first designation with a space, so 1042 and Muster give 1042
        /// Muster.
        /// </summary>
        public string  Lieferantenbezeichnung
        {
            get { return Lieferantennummer.ToString() + " " + Lieferantenbezeichnung1; }
        }
        public KundenbewertungsDatensatz(List<Kundenbewertungsmerkmal> Merkmalliste, List<Kundenbewertungsintervalle> Intervallliste, Dictionary<int, List<BelegDaten>> BeleglisteJeBestellPos)
        {
            
            // Each criterion is cloned through its copy constructor, so the totals written onto
            // the criteria below land on these copies instead of on the caller's list.
            this.merkmalliste = new List<Kundenbewertungsmerkmal>();

            foreach (Kundenbewertungsmerkmal merkmal in Merkmalliste)
            {
                Kundenbewertungsmerkmal neuesMerkmal = new Kundenbewertungsmerkmal(merkmal);
                merkmalliste.Add(neuesMerkmal);

            }
            
            
            this.intervallliste = Intervallliste;
            this.beleglisteJeBestellPos = BeleglisteJeBestellPos;

            // The three timing lists live outside the criterion loop and keep their contents for
            // later criteria, so a Termintreue criterion must come before Mengentreue in the list
            // for the check on listZeitabweichung5UeberLUndM to find any entries.
            bool merkmalKundeHinzugefuegt = true;
            List<int> listKorrektPünktlich = new List<int>();
            List<int> listZeitabweichung5UeberL_NichtM = new List<int>();
            List<int> listZeitabweichung5UeberLUndM = new List<int>();
            foreach (Kundenbewertungsmerkmal merkmal in this.merkmalliste)
            {
                List<int> listWerktreu = new List<int>();
                List<int> listZuSpät = new List<int>();
                List<int> listZuFrüh = new List<int>();
                decimal umMengenabweichung_plus = 0;
                decimal umMengenabweichung_minus = 0;
                decimal umMengenabweichung_plus_18 = 0;
                decimal umMengenabweichung_minus_18 = 0;
                List<int> listMengenplusUeberl_nb = new List<int>();
                List<int> listMengenminusUeberl_nb = new List<int>();
                List<int> listMengenabweichung_18 = new List<int>();
                List<int> listMengenabweichung_w = new List<int>();

                // Every order position's list is scanned again for each criterion.
                foreach (List<BelegDaten> value in this.beleglisteJeBestellPos.Values)
                {
                    if (merkmalKundeHinzugefuegt)
                    {
                        // Requires a non-empty list; value[0] of an empty one throws.
                        this.KundenID = value[0].KundenID;
                        this.Lieferantennummer = value[0].Lieferantennummer;
                        this.Lieferantenbezeichnung1 = value[0].Lieferantenbezeichnung;
                        this.Lieferatenbezeichnung2 = value[0].Lieferantenbezeichnung2;
                        merkmalKundeHinzugefuegt = false;
                    }

                    // menge is overwritten by each record, while folge sums the follow quantities
                    // of all non-credit records seen so far for this position; the Mengentreue
                    // check below compares the two after every record.
                    decimal menge = 0;
                    decimal folge = 0;
                    bool istFolgebeleg = false;
                    foreach (BelegDaten record in value)
                    {
                        menge = record.Menge;
                        if (!BelegTypen.IstGutschriftbeleg(record.FolgeBelegtyp))
                        {
                            folge = folge + record.FolgeMenge;
                        }

                        istFolgebeleg = record.FolgeArtikelPositionenID.IsValidID();

                        // Werktreue ignores rows without a valid follow position. A credit-note
                        // follow with a non-zero quantity moves the base position into the
                        // too-early bucket and removes it from the other two, and that bucket then
                        // keeps it from being added to either of them.
                        if (merkmal.Merkmalart == Merkmalart.Werktreue)
                        {
                            if (!record.FolgeArtikelPositionenID.IsValidID())
                            {
                                continue;
                            }
                            if (BelegTypen.IstGutschriftbeleg(record.FolgeBelegtyp))
                            {
                                if (!listZuFrüh.Contains(record.BasisArtikelPositionenID) && record.FolgeMenge != 0)
                                {
                                    listZuFrüh.Add(record.BasisArtikelPositionenID);
                                    if (listWerktreu.Contains(record.BasisArtikelPositionenID))
                                    {
                                        listWerktreu.Remove(record.BasisArtikelPositionenID);
                                    }
                                    if (listZuSpät.Contains(record.BasisArtikelPositionenID))
                                    {
                                        listZuSpät.Remove(record.BasisArtikelPositionenID);
                                    }

                                }
                                continue;
                            }

                            // A position already marked by a credit note is not added as returned;
                            // a returned position leaves the faithful bucket, and a row without
                            // returns marks it as faithful only if it is in no other bucket.
                            if (record.FolgeRetourenmenge != 0 && !listZuSpät.Contains(record.BasisArtikelPositionenID) && !listZuFrüh.Contains(record.BasisArtikelPositionenID))
                            {
                                listZuSpät.Add(record.BasisArtikelPositionenID);
                                listWerktreu.Remove(record.BasisArtikelPositionenID);
                            }
                            else if (record.FolgeRetourenmenge == 0 && !listWerktreu.Contains(record.BasisArtikelPositionenID) && !listZuSpät.Contains(record.BasisArtikelPositionenID) && !listZuFrüh.Contains(record.BasisArtikelPositionenID))
                            {
                                listWerktreu.Add(record.BasisArtikelPositionenID);

                            }
                        }
                        else if (merkmal.Merkmalart == Merkmalart.Termintreue)
                        {
                            // Termintreue skips rows with no due date, with the MinValue date or
                            // with a credit-note follow; rows without a valid follow position are
                            // measured against the current time instead of a follow document date.
                            if (!record.DateFaellig2Aktuell.HasValue)
                            {
                                continue;
                            }

                            if (record.DateFaellig2Aktuell == DateTime.MinValue || BelegTypen.IstGutschriftbeleg(record.FolgeBelegtyp))
                            {
                                continue;
                            }
                            DateTime vergleichsdatum = record.FolgeArtikelPositionenID.IsValidID() ? (DateTime)record.FolgeBelegdatum : DateTime.Now;
                            int sideHaeufigkeit = FeiertagTools.CountWerktage((DateTime)record.DateFaellig2Aktuell, vergleichsdatum);
                            // A positive workday count is reduced by one, so a raw count of 1
                            // becomes 0 and counts as punctual.
                            if (sideHaeufigkeit > 0)
                            {
                                sideHaeufigkeit--;
                            }
                            int merkmalAbweichung = 5;
                            // With merkmalAbweichung 5, an adjusted count from -4 to 0 is
                            // punctual, 1 to 5 or -5 and below goes to the moderate bucket, and
                            // above 5 to the large one; a raw count of 7 becomes 6 and lands in
                            // the large bucket, while 6 becomes 5 and stays moderate.
                            if (sideHaeufigkeit <= 0 && sideHaeufigkeit > merkmalAbweichung * -1)
                            {
                                if (!listKorrektPünktlich.Contains(record.BasisArtikelPositionenID))
                                {
                                    listKorrektPünktlich.Add(record.BasisArtikelPositionenID);
                                }


                            }
                            else if ((sideHaeufigkeit > 0 && sideHaeufigkeit <= merkmalAbweichung) || sideHaeufigkeit <= -1 * merkmalAbweichung)
                            {
                                if (!listZeitabweichung5UeberL_NichtM.Contains(record.BasisArtikelPositionenID))
                                {
                                    listZeitabweichung5UeberL_NichtM.Add(record.BasisArtikelPositionenID);
                                }

                            }
                            else if (sideHaeufigkeit > 0 && !listZeitabweichung5UeberLUndM.Contains(record.BasisArtikelPositionenID))
                            {
                                listZeitabweichung5UeberLUndM.Add(record.BasisArtikelPositionenID);
                            }

                        }
                        else if (merkmal.Merkmalart == Merkmalart.Mengentreue)
                        {
                            // Mengentreue also skips credit-note follows. A row without a follow
                            // position whose base position is already in the large-delay bucket
                            // counts toward listMengenabweichung_18 when its quantity is non-zero;
                            // otherwise any over-delivery quantity puts it in
                            // listMengenplusUeberl_nb.
                            if (BelegTypen.IstGutschriftbeleg(record.FolgeBelegtyp))
                            {
                                continue;
                            }

                            if (!record.FolgeArtikelPositionenID.IsValidID() && listZeitabweichung5UeberLUndM.Contains(record.BasisArtikelPositionenID))
                            {
                                umMengenabweichung_minus = umMengenabweichung_minus + record.Menge;
                                if (!listMengenabweichung_18.Contains(record.BasisArtikelPositionenID) && record.Menge != 0)
                                {
                                    listMengenabweichung_18.Add(record.BasisArtikelPositionenID);
                                }

                            }
                            else
                            {
                                if (record.FolgeÜberlieferungsmenge != 0)
                                {
                                    umMengenabweichung_plus = umMengenabweichung_plus + record.FolgeÜberlieferungsmenge;
                                    if (!listMengenplusUeberl_nb.Contains(record.BasisArtikelPositionenID) && record.FolgeÜberlieferungsmenge != 0)
                                    {
                                        listMengenplusUeberl_nb.Add(record.BasisArtikelPositionenID);
                                    }
                                }

                            }

                        }


                        // Checked after each record against the running folge total, so with Menge
                        // 10 and follow quantities 4 then 6, the first record records a shortfall
                        // of 6 and the second marks the position as exact; a negative difference
                        // adds nothing, and the position ID is taken from the list's first record.
                        if (merkmal.Merkmalart == Merkmalart.Mengentreue && istFolgebeleg)
                        {
                            decimal differenz = menge - folge;

                            if (differenz == 0)
                            {
                                umMengenabweichung_plus_18 = umMengenabweichung_plus_18 + menge;
                                if (!listMengenabweichung_w.Contains(value[0].BasisArtikelPositionenID))
                                {
                                    listMengenabweichung_w.Add(value[0].BasisArtikelPositionenID);
                                }
                            }
                            else if (differenz > 0)
                            {
                                umMengenabweichung_minus_18 = umMengenabweichung_minus_18 + differenz;
                                if (!listMengenminusUeberl_nb.Contains(value[0].BasisArtikelPositionenID))
                                {
                                    listMengenminusUeberl_nb.Add(value[0].BasisArtikelPositionenID);
                                }
                            }
                        }
                    }


                }


                decimal umAnzahl = 0;
                decimal umPunktzahl = 0;
                // Each value ID from 1 to 10 receives the size of one bucket; values with any
                // other ID keep whatever AnalyseAnzahl they already hold and are still scored and
                // summed below.
                foreach (var ausprägungBewertung in merkmal.Ausprägungen)
                {
                    

                    if (ausprägungBewertung.ID == 1)
                    {
                        ausprägungBewertung.AnalyseAnzahl = listWerktreu.Count;
                    }
                    else if (ausprägungBewertung.ID == 2)
                    {
                        ausprägungBewertung.AnalyseAnzahl = listZuSpät.Count;
                    }
                    else if (ausprägungBewertung.ID == 3)
                    {
                        ausprägungBewertung.AnalyseAnzahl = listZuFrüh.Count;
                    }
                    else if (ausprägungBewertung.ID == 4)
                    {
                        ausprägungBewertung.AnalyseAnzahl = listKorrektPünktlich.Count;
                    }
                    else if (ausprägungBewertung.ID == 5)
                    {
                        ausprägungBewertung.AnalyseAnzahl = listZeitabweichung5UeberL_NichtM.Count;
                    }
                    else if (ausprägungBewertung.ID == 6)
                    {
                        ausprägungBewertung.AnalyseAnzahl = listZeitabweichung5UeberLUndM.Count;
                    }
                    else if (ausprägungBewertung.ID == 7)
                    {
                        ausprägungBewertung.AnalyseAnzahl = listMengenabweichung_w.Count;
                    }
                    else if (ausprägungBewertung.ID == 8)
                    {
                        ausprägungBewertung.AnalyseAnzahl = listMengenplusUeberl_nb.Count;
                    }
                    else if (ausprägungBewertung.ID == 9)
                    {
                        ausprägungBewertung.AnalyseAnzahl = listMengenminusUeberl_nb.Count;
                    }
                    else if (ausprägungBewertung.ID == 10)
                    {
                        ausprägungBewertung.AnalyseAnzahl = listMengenabweichung_18.Count;
                    }

                    
                    // Points are count times the value's weight, for example 3 positions at
                    // Punktzahl 2 give 6.
                    ausprägungBewertung.AnalysePunktzahl = ausprägungBewertung.AnalyseAnzahl * ausprägungBewertung.Punktzahl;
                    umAnzahl = umAnzahl + ausprägungBewertung.AnalyseAnzahl;
                    umPunktzahl = umPunktzahl + ausprägungBewertung.AnalysePunktzahl;

                }
                merkmal.AnalyseGesamtAnzahl = umAnzahl;
                merkmal.AnalyseGesamtPunktzahl = umPunktzahl;
                // The overall score adds AnalyseGesamtergebnis, not the AnalyseGesamtPunktzahl
                // just set, so that property decides what a criterion contributes.
                this.AnalyseGesamtPunktzahl = this.AnalyseGesamtPunktzahl + merkmal.AnalyseGesamtergebnis;
            }

            Kundenbewertungsintervalle intervallmax = null;
            Kundenbewertungsintervalle intervallmin = null;

            // Starting at the most negative and most positive decimal lets the first visible
            // interval set both extremes.
            decimal bisMax = -1*decimal.MaxValue;
            decimal vonMin = decimal.MaxValue;
            foreach (Kundenbewertungsintervalle intervall in this.intervallliste)
            {
                if (intervall.Sichtbar)
                {
                    if (bisMax < intervall.Bis)
                    {
                        intervallmax = intervall;
                        bisMax = intervall.Bis;
                    }
                    if (intervall.Von < vonMin)
                    {
                        intervallmin = intervall;
                        vonMin = intervall.Von;

                    }


                    // Bounds are inclusive and the first visible match wins; after the break the
                    // extremes are incomplete, but they are used only when nothing matched.
                    if (this.AnalyseGesamtPunktzahl >= intervall.Von && this.AnalyseGesamtPunktzahl <= intervall.Bis)
                    {
                        this.AnalyseIntervall = intervall;
                        break;
                    }

                }
            }

            // With visible intervals 0–10 and 20–30, a score of 35 gets 20–30, while 15 or -3 both
            // get 0–10, since every unmatched score not above the highest Bis falls back to the
            // lowest interval.
            if (this.AnalyseIntervall == null)
            {
                if (this.AnalyseGesamtPunktzahl > bisMax)
                {
                    this.AnalyseIntervall = intervallmax;
                }
                else
                {
                    this.AnalyseIntervall = intervallmin;
                }
            }
        }


    }
}
