/*
 * Computes how much of a material a production order can take from stock, walking storage plans in
 * start-date order (FIFO), with a separate pass for customer-supplied material.
 * GetLagerReservierungen supplies that date-ordered list for the customer-supplied pass, and the
 * percentage variant divides the piece result by the requested quantity. GetLagerInfo caches stock
 * objects in a caller-owned two-level Hashtable so repeated lookups for the same article and
 * storage skip the Lagerverwaltung calls. The remaining helpers add or compare WertEinheit
 * quantities by unit category and find the technology position behind an order position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using DatabaseLibrary;
using Daten;
using PPS.Enumerations;
using PPS.Fertigungsaufträge;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WindowsControlLibrary;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;

namespace PPS.Planung.Technologien {
    
    public static class Materialplanung {

        #region Functions

        /// <summary>
        /// Throws only when both quantities are null; with one null the other instance itself is
        /// returned, not a copy.
        /// </summary>
        public static WertEinheit AddMengen(WertEinheit VarMenge, WertEinheit FixMenge, string Bezeichnung)
        {
            if (VarMenge == null && FixMenge == null)
                throw new ArgumentNullException();

            if (VarMenge == null)
                return FixMenge;
            if (FixMenge == null)
                return VarMenge;

            // A unit category mismatch only produces a user message; the sum is still formed and
            // returned.
            if (VarMenge.AktEinheit.Kategorie != FixMenge.AktEinheit.Kategorie)
            {
                VerweisManager.SendMessage(Sprachtools.Translate("Die Einheiten für die variable und fixe Mengen im Material {0} sind nicht verträglich.", Bezeichnung), Sprachtools.S_Hinweis);
            }
            return VarMenge + FixMenge;
        }

        /// <summary>
        /// Berechnet die Verfggbarkeit in %
        /// </summary>
        /// <param name="MatPosID"></param>
        /// <param name="Auftrag"></param>
        /// <param name="Artikel"></param>
        /// <param name="EntnahmeMenge"></param>
        /// <param name="LagerMenge"></param>
        /// <param name="BStartDatum"></param>
        /// <param name="Lager"></param>
        /// <returns></returns>
        public static decimal BerechneMaterialverfügbarkeitFIFOprozent(int MatPosID,
                                                                       Fertigungsauftrag Auftrag,
                                                                       Variante Artikel,
                                                                       decimal EntnahmeMenge,
                                                                       decimal LagerMenge,
                                                                       bool BStartDatum,
                                                                       Lager Lager,
                                                                       out decimal MengeMerken)
        {
            MengeMerken = 0;
            // Guards the division below; MengeMerken stays 0 here. Example: 30 available of 40
            // requested gives 30 / 40 * 100 = 75.
            if (EntnahmeMenge == 0)
                return 0;
            else
                return BerechneMaterialverfügbarkeitFIFO(MatPosID, Auftrag, Artikel, EntnahmeMenge, LagerMenge, BStartDatum, Lager, out MengeMerken) / EntnahmeMenge * 100.0m;
        }

        /// <summary>
        /// Berechnet die Verfügbarkeit in Stk.
        /// </summary>
        /// <param name="MatPosID"></param>
        /// <param name="Auftrag"></param>
        /// <param name="Artikel"></param>
        /// <param name="EntnahmeMenge"></param>
        /// <param name="LagerMenge"></param>
        /// <param name="BStartDatum"></param>
        /// <param name="Lager"></param>
        /// <returns></returns>
        public static decimal BerechneMaterialverfügbarkeitFIFO(int MatPosID,
                                                                Fertigungsauftrag Auftrag,
                                                                Variante Artikel,
                                                                decimal EntnahmeMenge,
                                                                decimal LagerMenge,
                                                                bool BStartDatum,
                                                                Lager Lager,
                                                                out decimal MengeMerken)
        {
            decimal menge = 0;
            decimal Bestandmenge = 0;
            bool FifoMenge = false;
            MengeMerken = 0;
            // Without an order no plan is walked and the result is Min(LagerMenge, EntnahmeMenge).
            if (Auftrag != null)
            {
                var Plan = Fertigungsauftrag.GetLagerPlanung(Artikel, Lager, BStartDatum);
                // Bestandmenge sums the planned quantities of entries ahead of the current one,
                // i.e. the stock already consumed by earlier claims.
                foreach (Lagerplanung lpl in Plan)
                {
                    // Once an entry for this material position (non-zero ID) is seen, the flag
                    // stays set and MengeMerken is no longer written.
                    FifoMenge = FifoMenge || ((lpl.MatPosID == MatPosID) && MatPosID != 0);
                    // Stock runs out at this entry. Example: LagerMenge 100, a foreign entry of
                    // 60, then this order's entry of 50: 60 + 50 >= 100, so 100 - 60 = 40 is
                    // returned. This check comes before the own-order check, so an own entry that
                    // exhausts stock gets only the remainder.
                    if (Bestandmenge + lpl.Menge >= LagerMenge)
                    {
                        // If the exhausting entry belongs to another order, or to a different
                        // material position when both IDs are non-zero, nothing is left for this
                        // request.
                        if ((lpl.FertigungsauftragID != Auftrag.ID) || ((lpl.MatPosID != MatPosID) && MatPosID != 0 && lpl.MatPosID != 0))
                        {
                            return 0;
                        }
                        menge = LagerMenge - Bestandmenge;
                        return lpl.Menge != 0 ? menge : 0;
                    }
                    else if (lpl.FertigungsauftragID == Auftrag.ID)
                    {
                        // An ID of 0 on either side matches any position, so the own entry is
                        // served in full because stock reaches past it.
                        if (lpl.MatPosID == MatPosID || MatPosID == 0 || lpl.MatPosID == 0)
                        {
                            if (!FifoMenge)
                                MengeMerken = EntnahmeMenge;
                            return EntnahmeMenge;
                        }
                    }


                    Bestandmenge += lpl.Menge;
                }
            }
            // After the loop, Bestandmenge is below LagerMenge whenever the plan had entries,
            // because reaching it returns early.
            menge = LagerMenge - Bestandmenge;
            if (!FifoMenge)
                MengeMerken = Math.Min(menge, EntnahmeMenge);
            return EntnahmeMenge != 0 ? Math.Min(menge, EntnahmeMenge) : 0;
        }

        /// <summary>
        /// Berechnet Kundenbeistellung FIFO
        /// </summary>
        /// <param name="Mpid"></param>
        /// <param name="Artikel"></param>
        /// <param name="Auftrag"></param>
        /// <param name="Lager"></param>
        /// <param name="Bestandmenge"></param>
        /// <param name="Kundenid"></param>
        /// <param name="Entnahmemenge"></param>
        /// <returns></returns>
        public static decimal BerechneMatVerfügbarkeitKBSFIFO(int Mpid, Variante Artikel, Fertigungsauftrag Auftrag, Lager Lager, decimal Bestandmenge, int Kundenid, decimal Entnahmemenge, out decimal Mengenmerken)
        {
            decimal menge = 0;
            decimal vorigeMenge = 0;
            bool FifoMenge = false;
            Mengenmerken = 0;
            // Customer-supplied stock is only split FIFO for customer orders. Bestandmenge is the
            // available stock and vorigeMenge the running sum, with the same rules as
            // BerechneMaterialverfügbarkeitFIFO.
            if ((Auftrag != null) && (Auftrag.Art == FertigungsauftragArt.Kundenauftrag))
            {
                // Only reservations of this customer, ordered by start date by
                // GetLagerReservierungen, take part.
                List<Lagerplanung> Plan = GetLagerReservierungen(Artikel, Kundenid, Lager, LagerplanungsTyp.Reserviert);
                foreach (Lagerplanung lpl in Plan)
                {
                    FifoMenge = FifoMenge || ((lpl.MatPosID == Mpid) && Mpid != 0);
                    if (vorigeMenge + lpl.Menge >= Bestandmenge)
                    {
                        if ((lpl.FertigungsauftragID != Auftrag.ID) || ((lpl.MatPosID != Mpid) && Mpid != 0 && lpl.MatPosID != 0))
                        {
                            return 0;
                        }
                        menge = Bestandmenge - vorigeMenge;
                        return lpl.Menge != 0 ? menge : 0;
                    }
                    else if (lpl.FertigungsauftragID == Auftrag.ID)
                    {
                        if (lpl.MatPosID == Mpid || Mpid == 0 || lpl.MatPosID == 0)
                        {
                            if (!FifoMenge)
                                Mengenmerken = Entnahmemenge;
                            return Entnahmemenge;
                        }
                    }

                    vorigeMenge += lpl.Menge;


                }
            }
            menge = Bestandmenge - vorigeMenge;
            if (!FifoMenge)
                Mengenmerken = Math.Min(menge, Entnahmemenge);

            return Entnahmemenge != 0 ? Math.Min(menge, Entnahmemenge) : 0;


        }

        /// <summary>
        /// Liefert ein LagerInfoMAC Objekt für den übergebenen Artikel, Lagerplatz 
        /// und der Kundenbeistellung
        /// </summary>
        /// <param name="ArtikelID"></param>
        /// <param name="Lagerplatz"></param>
        /// <param name="HT_Lagerinfo">wird eine HashTable übergeben, wird die LagerInfoMac Collection zwischengespeichert</param>
        /// <param name="Kundenbeistellung"></param>
        /// <returns></returns>
        public static LagerInfoMAC GetLagerInfo(int ArtikelID, LagerPlatz Lagerplatz, Hashtable HT_Lagerinfo, bool Kundenbeistellung, int FAID)
        {
            // HT_Lagerinfo maps ArtikelID to an inner Hashtable keyed by storage ID. The caller
            // must pass a non-null table and owns it across calls.
            Hashtable HT_Lagerinfos;
            int LagerAnzsuchen;

            //LagerAnz ermitteln
            LagerAnzsuchen = Lagerplatz == null || Lagerplatz.Lager == null ? 0 : Lagerplatz.Lager.ID;

            // Key 0 stands for no Lagerplatz or Lager and -1 for customer-supplied stock, so the
            // two never share an entry.
            if (Kundenbeistellung)
                LagerAnzsuchen = -1;


            //aktuelles LagerinfoMAC Objekt holen
            if (HT_Lagerinfo.Contains(ArtikelID))
            {
                HT_Lagerinfos = (Hashtable)HT_Lagerinfo[ArtikelID];
            }
            else
            {
                HT_Lagerinfos = new Hashtable();
                HT_Lagerinfo.Add(ArtikelID, HT_Lagerinfos);
            }

            // The key holds only article and storage ID, so a later call with another Lagerplatz
            // in the same Lager, or another FAID, gets the object cached first.
            if (HT_Lagerinfos.Contains(LagerAnzsuchen))
            {
                return (LagerInfoMAC)HT_Lagerinfos[LagerAnzsuchen];
            }
            else
            {
                LagerInfoMAC laginfomac;
                // The result is cached even if it is null, so a repeated lookup returns it without
                // another call.
                laginfomac = Kundenbeistellung ? Lagerverwaltung.GetLagerBestandKundenbeistellungen(ArtikelID, 0, FAID) : Lagerverwaltung.GetLagerInfo(ArtikelID, Lagerplatz, false);
                HT_Lagerinfos.Add(LagerAnzsuchen, laginfomac);
                return laginfomac;
            }
        }

        public static List<Lagerplanung> GetLagerReservierungen(Variante Artikel, int Kundenid, Lager Lager, LagerplanungsTyp Typ)
        {
            List<Lagerplanung> Lplans = new List<Lagerplanung>();

            // The inner query derives a start date per planning row: the order's Wunschstart, else
            // eingesteuert, else angelegt, else the row's own date. The join on
            // feauftragbelegzuordnung keeps only rows whose order is assigned to the given
            // customer.
            string sql = "SELECT lagerplanungID " +
                         "FROM (" +
                         "SELECT IF (fa.datewunschstart IS NULL, IF (fa.dateeingesteuert IS NULL, IF (fa.dateangelegt IS NULL, lp.datetermin, fa.dateangelegt), fa.dateeingesteuert), fa.dateWunschstart) AS dateStart, lp.lagerplanungid FROM lagerplanung lp " +
                         "LEFT JOIN Fertigungsauftrag fa " +
                         "ON lp.FertigungsauftragID = fa.AuftragID " +
                         "JOIN feauftragbelegzuordnung faz " +
                         "ON faz.FeAuftragID= fa.AuftragID " +
                         "AND KundenID =" + Kundenid.ToString();

            // Restricts rows to storage places whose area belongs to the given Lager; with a null
            // Lager all storages count.
            if (Lager != null)
            {
                sql += " JOIN lagerplatz lplatz ON " +
                       "lplatz.lagerplatzid=lp.lagerplatzid " +
                       "JOIN lagerbereich lb ON " +
                       "lplatz.lagerbereichID=lb.lagerbereichid " +
                       "AND lb.lagerortid=" + Lager.ID.ToString();
            }

            sql += " WHERE lp.VariantenID=" + Artikel.VariantenID.ToString();

            sql += " AND lp.ePlanungstyp=" + Typ.ID.ToString();
            // Sorting by start date, then by ID, gives the FIFO order that
            // BerechneMatVerfügbarkeitKBSFIFO consumes; the ID makes ties deterministic.
            sql += ") AS tabelle ORDER BY dateStart ASC, lagerplanungID ASC";
            using (IDataReaderEx rdr = DbConnection.Current.getResultReaderEx(sql))
            {
                while (rdr.Read())
                {
                    // Each ID is loaded separately through Lagerplanung.Load, one load per row.
                    Lplans.Add(Lagerplanung.Load(rdr.GetInt32(0)));
                }
            }
            return Lplans;
        }

        public static MatZuordnungBase GetMatZuordnungsBase(FertigungsauftragPosition FAP)
        {
            // Returns null when there is no TechPosition, the relevant collection is empty, no
            // entry matches, or the position type is neither Material nor Technologie.
            if (FAP.TechPosition != null)
            {
                if (FAP.Typ == FapTyp.Material &&
                    FAP.TechPosition.MaterialCollection.Count > 0)
                {
                    foreach (MaterialPosition ma in FAP.TechPosition.MaterialCollection)
                    {
                        // A material position must match both the assignment ID and the TechPosID.
                        if (ma.MatZuOrdnungID == FAP.TechPosMatZuordnungID)
                        {
                            if (ma.TechPosID == FAP.TechPosID)
                                return ma;
                        }
                    }
                }
                else if (FAP.Typ == FapTyp.Technologie &&
                         FAP.TechPosition.BaugruppenCollection.Count > 0)
                {
                    foreach (BaugruppenPosition tech in FAP.TechPosition.BaugruppenCollection)
                    {
                        // For technology positions the first assembly whose variant equals the
                        // order position's article is taken.
                        if (tech.VariantenID == FAP.WaWiArtikel.VariantenID)
                        {
                            return tech;
                        }
                    }
                }
            }
            return null;
        }

        #endregion


        /// <summary>
        /// Prüft ob im AG- bzw. aufsummierten TechMatSoll die korrekte Zuordnung vorliegt
        /// </summary>
        /// <param name="WE1"></param>
        /// <param name="WE2"></param>
        /// <returns></returns>
        public static bool ValidWertEinheiten(WertEinheit WE1, WertEinheit WE2)
        {
            // Returns true only when both are set and share a unit category; values and concrete
            // units are not compared.
            if (WE1 == null || WE2 == null)
                return false;
            return WE1.AktEinheit.Kategorie == WE2.AktEinheit.Kategorie;
        }
    }


}//namespace PPS.Planung.Technologien
