/*
 * Turns each withdrawal proposal of a collection into a saved stock plan of type Reserviert for
 * one production order, then writes the new plan's ID back into the proposal and saves it.
 * Proposals without a quantity or with quantity zero are skipped. With noDuplicates set, proposals
 * that already hold a positive ReservID are skipped as well, so a repeated call does not reserve
 * the same proposal twice.
 */
using System;
using System.Linq;
using Daten.Pps;
using WaWi.Artikel.Lagerverwaltung;
using DatabaseLibrary;
using System.Collections.Generic;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel.Artikelstamm;


namespace PPS.Fertigungsaufträge.Disposition.Programmgesteuert
{
    public class LagerplanungGenerator
    {


        /// <summary>
        /// Nothing happens when evc is null; otherwise auftrag is read for every proposal that
        /// passes the checks.
        /// </summary>
        public static void GenerateLagerplanungen(EntnahmevorschlagCollection evc, Fertigungsauftrag auftrag, bool noDuplicates)
        {
            if (evc != null)
            {
                foreach (Entnahmevorschlag evm in evc)
                {
                    if (evm.Menge != null && evm.Menge.Wert != 0)
                    {
                        if (!noDuplicates || evm.ReservID <= 0)
                        {
                            WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung lapa = new WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung(LagerplanungsTyp.Reserviert);
                            lapa.MatPosID = evm.MatPosID;
                            lapa.Artikel = WaWi.Artikel.Artikelstamm.Variante.Load(evm.VarID);
                            // A storage place is only attached when the base article keeps stock;
                            // otherwise it stays null.
                            lapa.LagerPlatz = lapa.Artikel.BasisArtikel.Bestandführung ? LagerManager.GetLagerPlatz(evm.LagerPlatzID) : null;
                            // For VarID above 1 the quantity is first converted into the article's
                            // PPS unit and then mapped to its sales unit; otherwise the raw Wert
                            // is used unchanged.
                            decimal lagerplanungsmenge = evm.VarID > 1 ? lapa.Artikel.BasisArtikel.PpsEinheitZuVkEinheit(evm.Menge.Convert(lapa.Artikel.BasisArtikel.PPSEinheit).Wert) : evm.Menge.Wert;
                            // The need date falls through in order: the proposal's own
                            // BenötigtBis_NONDB, the scheduled FaStart, WunschStart,
                            // EingesteuertAm, and finally the current time.
                            ZephirDate bedarfsDatum = evm.BenötigtBis_NONDB.HasValue ? evm.BenötigtBis_NONDB.Value : auftrag.TerminierungManager.Terminierung.FaStart ?? auftrag.WunschStart ?? auftrag.EingesteuertAm ?? DateTime.Now;
                            lapa.Menge = lagerplanungsmenge;
                            lapa.Priorität = 100;
                            lapa.DatumErstellt = DbConnection.Current.GetDateTime(false);
                            lapa.DatumBenötigt = bedarfsDatum.Datum;
                            lapa.LagerplanungsTyp = LagerplanungsTyp.Reserviert;
                            lapa.FertigungsauftragID = auftrag.ID;
                            // Distinct removes repeated names, so two assignments for the same
                            // customer yield that name once.
                            lapa.Geschäftspartner = String.Join(", ", auftrag.BelegZuordnungCollection.Select(s => s.KundenBez).Distinct());
                            lapa.Belegnummer = auftrag.VolleNummer;
                            lapa.Save();
                            // The ID is only written back when Save produced a nonzero ID, and
                            // only then is the proposal saved.
                            if (lapa.ID != 0)
                            {
                                evm.ReservID = lapa.ID;
                                evm.Save();
                            }
                        }
                    }
                }
            }
        }
    }

}
