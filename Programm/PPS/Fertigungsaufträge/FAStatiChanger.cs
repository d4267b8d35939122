/*
 * Moves a production order between statuses. Each method first checks the current status and
 * throws an ApplicationException with a translated message if it does not match. Transitions into
 * Eingesteuert write a Produziert stock-planning entry for the order's article, stamp
 * EingesteuertAm with database time and save. When asked, they also cascade to sub-orders by
 * dispatching on each sub-order's status, and those calls recurse in turn. Leaving Eingesteuert
 * deletes those planning entries. Closing an order also ends running time recordings, removes
 * material and assembly reservations down the whole technology tree and clears the scheduling. The
 * status is always assigned in memory before helpers and Save run.
 */
using System;
using System.Linq;
using System.Text;
using PPS.Planung.Terminierung;
using PPS.Fertigungsaufträge;
using PPS.Fertigungsaufträge.ProduktionbedarfListen;

namespace PPS.Fertigungsaufträge
{
    public class FAStatiChanger
    {
        /// <summary>
        /// Accepts either Erstellt or Ausgesteuert as the start status. It persists only when save
        /// is true, using the four-flag Save overload; otherwise the caller must save the order
        /// itself.
        /// </summary>
        public static void ErstelltAusgesteuert2Terminiert(PPS.Fertigungsaufträge.Fertigungsauftrag fa, bool save = false)
        {
            if (fa.Status != WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Erstellt
                && fa.Status != WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Ausgesteuert)
            {
                throw new ApplicationException(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Auftrag besitzt nicht den benötigten Status."));
            }
            fa.Status = WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Terminiert;
            if (save)
                fa.Save(false, false, false, false);
        }

        /// <summary>
        /// Allowed only from Erstellt. It always saves with the parameterless Save.
        /// </summary>
        public static void Erstellt2Disponiert(PPS.Fertigungsaufträge.Fertigungsauftrag fa)
        {
            if (fa.Status != WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Erstellt)
                throw new ApplicationException(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Auftrag besitzt nicht den benötigten Status."));

            fa.Status = WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Disponiert;
            fa.Save();
        }

        /// <summary>
        /// Step order: set the status, write the Produziert planning entry, take the timestamp from
        /// the database connection rather than the local clock, call CachenEigenleistungen before
        /// Save, then cascade. The result is always true, because any failure surfaces as an
        /// exception instead.
        /// </summary>
        public static bool Erstellt2Eingesteuert(PPS.Fertigungsaufträge.Fertigungsauftrag fa, bool unteraufträge)
        {
            if (fa.Status != WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Erstellt)
                throw new ApplicationException(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Auftrag besitzt nicht den benötigten Status."));

            fa.Status = WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Eingesteuert;

            artikelInProduktionSetzen(fa);

            fa.EingesteuertAm = DatabaseLibrary.DbConnection.Current.GetDateTime(false);
            fa.CachenEigenleistungen(true, unteraufträge);
            fa.Save();

            if (unteraufträge)
            {
                // Sub-orders that are already Eingesteuert, Abgeschlossen or in any other unlisted
                // status are skipped. Each branch passes the same flag on, so the whole sub-order
                // tree is processed. An exception in a sub-order stops the loop, but the parent
                // has already been saved as Eingesteuert.
                foreach (Fertigungsauftrag unterAuftrag in fa.UnterAufträge)
                {
                    if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Ausgesteuert)
                        Ausgesteuert2Eingesteuert(unterAuftrag, unteraufträge);
                    else if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Erstellt)
                        Erstellt2Eingesteuert(unterAuftrag, unteraufträge);
                    else if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Terminiert)
                        Terminiert2Eingesteuert(unterAuftrag, unteraufträge);
                    else if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Disponiert)
                        Disponiert2Eingesteuert(unterAuftrag, unteraufträge);
                }
            }
            fa.CachenEigenleistungen(true, false);
            return true;
        }

        /// <summary>
        /// Allowed only from Terminiert. It always saves.
        /// </summary>
        public static void Terminiert2Disponiert(PPS.Fertigungsaufträge.Fertigungsauftrag fa)
        {
            if (fa.Status != WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Terminiert)
                throw new ApplicationException(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Auftrag besitzt nicht den benötigten Status."));

            fa.Status = WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Disponiert;
            fa.Save();
        }

        /// <summary>
        /// Follows the same sequence and sub-order dispatch as Erstellt2Eingesteuert. Only the
        /// required start status and the arguments of the final CachenEigenleistungen call differ.
        /// </summary>
        public static bool Terminiert2Eingesteuert(PPS.Fertigungsaufträge.Fertigungsauftrag fa, bool unteraufträge)
        {
            if (fa.Status != WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Terminiert)
                throw new ApplicationException(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Auftrag besitzt nicht den benötigten Status."));

            fa.Status = WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Eingesteuert;

            artikelInProduktionSetzen(fa);

            fa.EingesteuertAm = DatabaseLibrary.DbConnection.Current.GetDateTime(false);
            fa.CachenEigenleistungen(true, unteraufträge);
            fa.Save();

            if (unteraufträge)
            {
                foreach (Fertigungsauftrag unterAuftrag in fa.UnterAufträge)
                {
                    if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Ausgesteuert)
                        Ausgesteuert2Eingesteuert(unterAuftrag, unteraufträge);
                    else if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Erstellt)
                        Erstellt2Eingesteuert(unterAuftrag, unteraufträge);
                    else if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Terminiert)
                        Terminiert2Eingesteuert(unterAuftrag, unteraufträge);
                    else if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Disponiert)
                        Disponiert2Eingesteuert(unterAuftrag, unteraufträge);
                }
            }
            fa.CachenEigenleistungen(false, unteraufträge);
            return true;
        }

        /// <summary>
        /// Returns a scheduled order to Erstellt. As in ErstelltAusgesteuert2Terminiert, it is
        /// persisted only when save is true.
        /// </summary>
        public static void Terminiert2Erstellt(PPS.Fertigungsaufträge.Fertigungsauftrag fa, bool save = false)
        {
            if (fa.Status != WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Terminiert)
                throw new ApplicationException(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Auftrag besitzt nicht den benötigten Status."));

            fa.Status = WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Erstellt;
            if (save)
                fa.Save(false, false, false, false);
        }

        /// <summary>
        /// Follows the same sequence as Terminiert2Eingesteuert but starts from Disponiert.
        /// </summary>
        public static bool Disponiert2Eingesteuert(PPS.Fertigungsaufträge.Fertigungsauftrag fa, bool unteraufträge)
        {
            if (fa.Status != WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Disponiert)
                throw new ApplicationException(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Auftrag besitzt nicht den benötigten Status."));

            fa.Status = WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Eingesteuert;

            artikelInProduktionSetzen(fa);

            fa.EingesteuertAm = DatabaseLibrary.DbConnection.Current.GetDateTime(false);
            fa.CachenEigenleistungen(true, unteraufträge);
            fa.Save();

            if (unteraufträge)
            {
                foreach (Fertigungsauftrag unterAuftrag in fa.UnterAufträge)
                {
                    if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Ausgesteuert)
                        Ausgesteuert2Eingesteuert(unterAuftrag, unteraufträge);
                    else if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Erstellt)
                        Erstellt2Eingesteuert(unterAuftrag, unteraufträge);
                    else if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Terminiert)
                        Terminiert2Eingesteuert(unterAuftrag, unteraufträge);
                    else if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Disponiert)
                        Disponiert2Eingesteuert(unterAuftrag, unteraufträge);
                }
            }
            fa.CachenEigenleistungen(false, unteraufträge);
            return true;
        }

        /// <summary>
        /// The target status depends on the scheduling mode. An order whose TerminierungManager.Art
        /// is Keine goes back to Erstellt, and any other mode, for example a scheduled order, goes
        /// back to Terminiert.
        /// </summary>
        public static void Disponiert2ErstelltTerminiert(PPS.Fertigungsaufträge.Fertigungsauftrag fa)
        {
            if (fa.Status != WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Disponiert)
                throw new ApplicationException(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Auftrag besitzt nicht den benötigten Status."));

            if (fa.TerminierungManager.Art == PPS.Planung.Terminierung.Terminierungsart.Keine)
                fa.Status = WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Erstellt;
            else
                fa.Status = WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Terminiert;

            fa.Save();
        }

        /// <summary>
        /// The error message names both the current and the required status. Time recordings are
        /// ended while the order is still Eingesteuert. After that, the article's planning entries,
        /// all reservations and the scheduling are removed, and then the order is saved. Sub-orders
        /// are not changed.
        /// </summary>
        public static void Eingesteuert2Abgeschlossen(PPS.Fertigungsaufträge.Fertigungsauftrag fa)
        {
            if (fa.Status != WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Eingesteuert)
                throw new ApplicationException(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Auftrag hat den Status {0}. Er muss aber den Status {1} haben.",
                    fa.Status.Bezeichnung,
                    WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Eingesteuert.Bezeichnung));

            PPS.Fertigungsaufträge.BDE.LfdZeiterfassung.ZeiterfassungenBeenden(fa);

            fa.Status = WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Abgeschlossen;

            artikelInProduktionRücksetzen(fa);
            ReservierungRücksetzen(fa, fa.Technologie);
            // Uses the no-op progress dialog, so no UI is shown.
            fa.TerminierungManager.TerminierungLöschen(Daten.ProgressDialogNone.Instanz, false, false);
            fa.Save();
        }

        /// <summary>
        /// Removes the produced article's planning entries and saves. With UFAussteuern set, it
        /// then recurses only into sub-orders that are currently Eingesteuert and leaves all others
        /// untouched. EingesteuertAm keeps its old value.
        /// </summary>
        public static void Eingesteuert2Ausgesteuert(PPS.Fertigungsaufträge.Fertigungsauftrag fa, bool UFAussteuern)
        {
            if (fa.Status != WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Eingesteuert)
                throw new ApplicationException(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Auftrag besitzt nicht den benötigten Status."));

            fa.Status = WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Ausgesteuert;

            artikelInProduktionRücksetzen(fa);

            fa.Save();

            if (UFAussteuern)
            {
                foreach (Fertigungsauftrag auftrag in fa.UnterAufträge)
                {
                    if (auftrag.Status == WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Eingesteuert)
                        Eingesteuert2Ausgesteuert(auftrag, UFAussteuern);
                }
            }
        }

        /// <summary>
        /// Resumes a paused order. It matches the other transitions into Eingesteuert, including
        /// the sub-order dispatch, but makes no CachenEigenleistungen calls and returns nothing.
        /// </summary>
        public static void Ausgesteuert2Eingesteuert(PPS.Fertigungsaufträge.Fertigungsauftrag fa, bool unteraufträge)
        {
            if (fa.Status != WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Ausgesteuert)
                throw new ApplicationException(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Auftrag besitzt nicht den benötigten Status."));

            fa.Status = WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Eingesteuert;

            artikelInProduktionSetzen(fa);

            fa.EingesteuertAm = DatabaseLibrary.DbConnection.Current.GetDateTime(false);
            fa.Save();

            if (unteraufträge)
            {
                foreach (Fertigungsauftrag unterAuftrag in fa.UnterAufträge)
                {
                    if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Ausgesteuert)
                        Ausgesteuert2Eingesteuert(unterAuftrag, unteraufträge);
                    else if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Erstellt)
                        Erstellt2Eingesteuert(unterAuftrag, unteraufträge);
                    else if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Terminiert)
                        Terminiert2Eingesteuert(unterAuftrag, unteraufträge);
                    else if (unterAuftrag.Status ==
                        WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Disponiert)
                        Disponiert2Eingesteuert(unterAuftrag, unteraufträge);
                }
            }
        }

        /// <summary>
        /// Allowed only from Ausgesteuert. It changes only the status and saves.
        /// </summary>
        public static void Ausgesteuert2Disponiert(PPS.Fertigungsaufträge.Fertigungsauftrag fa)
        {
            if (fa.Status != WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Ausgesteuert)
                throw new ApplicationException(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Auftrag besitzt nicht den benötigten Status."));

            fa.Status = WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Disponiert;
            fa.Save();
        }

        /// <summary>
        /// Public entry point that starts the recursive reservation cleanup at the order's own
        /// technology.
        /// </summary>
        public static void ReservierungRücksetzen(PPS.Fertigungsaufträge.Fertigungsauftrag fa)
        {
            ReservierungRücksetzen(fa, fa.Technologie);
        }

        /// <summary>
        /// Builds one new Produziert planning entry per call for the order's variant. The quantity
        /// is the order's total converted to the PPS unit and then to the sales unit, minus what
        /// the main position has already stored. For example, a total of 100 with 30 stored gives
        /// 70, assuming a 1:1 unit ratio. A storage place is set only for stock-managed articles.
        /// </summary>
        static private void artikelInProduktionSetzen(Fertigungsauftrag fa)
        {
            WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung lagerplan =
                new WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung(WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Produziert);
            // Reloads the variant by ID instead of using the technology's variant object directly.
            lagerplan.Artikel = WaWi.Artikel.Artikelstamm.Variante.Load(fa.Technologie.Variante.ID);
            var bArtikel = lagerplan.Artikel.BasisArtikel;
            if (bArtikel.Bestandführung)
            {
                // Uses the article's default store if it has one, otherwise the standard store of
                // the facility.
                lagerplan.LagerPlatz = WaWi.Artikel.Lagerverwaltung.LagerManager.GetLagerPlatz(bArtikel.DefaultLager == null ? WaWi.Artikel.Lagerverwaltung.LagerEinrichtung.GetEinrichtung().Standardlager.ID : bArtikel.DefaultLager.ID);
            }
            var menge = bArtikel.PpsEinheitZuVkEinheit(fa.MengeGesamt.Convert(bArtikel.PPSEinheit).Wert);
            FertigungsauftragPosition hauptPosition = fa.HauptPosition;

            // The subtraction happens only for a positive stored amount. There is no clamp, so
            // storing more than the total makes menge negative.
            if(hauptPosition != null && hauptPosition.Eingelagert.Wert > 0m)
            {
                menge -= bArtikel.PpsEinheitZuVkEinheit(hauptPosition.Eingelagert.Convert(bArtikel.PPSEinheit).Wert);
            }
            // Fallback chain: scheduled end, then requested end date, then delivery deadline, then
            // DateTime.MaxValue.Date when none of them is set.
            lagerplan.DatumBenötigt = fa.TerminierungManager.Terminierung.FaEnde ?? fa.WunschEnde?.Datum ?? fa.LieferFrist?.Datum ?? DateTime.MaxValue.Date;
            // The priority is a fixed 100 for every produced-article entry.
            lagerplan.Priorität = 100;
            lagerplan.Menge = menge;
            lagerplan.FertigungsauftragID = fa.ID;
            lagerplan.Belegnummer = fa.VolleNummer;
            // Distinct customer names are joined with a comma, so assignments for customers A, B
            // and A give "A, B". No assignments give an empty string.
            lagerplan.Geschäftspartner = string.Join(", ", fa.BelegZuordnungCollection.Select(s=> s.KundenBez).Distinct());
            lagerplan.Save();
        }

        /// <summary>
        /// Deletes every planning row for the main position's article variant that belongs to this
        /// order. It does nothing when the main position or its article is null, so in that case
        /// any entries written by artikelInProduktionSetzen remain.
        /// </summary>
        public static void artikelInProduktionRücksetzen(Fertigungsauftrag fa)
        {
            if (fa.HauptPosition != null && fa.HauptPosition.WaWiArtikel != null)
            {
                // The query is built by concatenating the two integer IDs.
                DatabaseLibrary.DataReaderEx reader = DatabaseLibrary.DbConnection.Current.getResultReaderEx(
                    "SELECT LagerplanungID FROM lagerplanung "
                    + "WHERE VariantenID=" + fa.HauptPosition.WaWiArtikel.VariantenID.ToString()
                    + " AND FertigungsAuftragID=" + fa.ID.ToString());
                try
                {
                    while (reader.Read())
                    {
                        // Each row is loaded by ID and then deleted as a Produziert entry.
                        var lp = new WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung(reader.GetInt32(0), true);
                        if (lp != null)
                            lp.Delete(WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Produziert);
                    }
                }
                finally
                {
                    if (reader != null)
                    {
                        // Runs in finally, so the reader is released even when a delete throws.
                        reader.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Walks every position of the technology. For each material it deletes the order's
        /// planning entries for that article. For each assembly it deletes the entries for the
        /// assembly's variant and then recurses into the assembly's technology, so nested
        /// assemblies at any depth are cleared.
        /// </summary>
        private static void ReservierungRücksetzen(Fertigungsauftrag auftrag, PPS.Planung.Technologien.Technologie technologie)
        {
            foreach (PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition pos in technologie.Positioncollection)
            {
                foreach (PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung.MaterialPosition mat in pos.MaterialCollection)
                {
                    WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung.DeleteMultipleDatasets(Fertigungsauftrag.GetLagerPlanung(auftrag, mat.Artikel));
                }
                foreach (PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung.BaugruppenPosition baugr in pos.BaugruppenCollection)
                {
                    WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung.DeleteMultipleDatasets(Fertigungsauftrag.GetLagerPlanung(auftrag, baugr.Technologie.Variante));
                    ReservierungRücksetzen(auftrag, baugr.Technologie);
                }
            }
        }
    }
}
