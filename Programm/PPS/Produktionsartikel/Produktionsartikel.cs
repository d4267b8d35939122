/*
 * Builds a base article for a production routing (Technologie) and keeps it in step with that
 * routing. It finds the variant or article that references a routing through SQL lookups, and
 * computes a per-unit manufacturing costing for an article. HasTechVariantenZuO counts variants
 * joined to the routing rows with copy number 0 and the same routing number, and both Load methods
 * call it first. VerkaufsPreisKalkulation loads the routing from the article's default variant and
 * collects warnings for the user. Inside a transaction it then turns the first quantity tier of a
 * temporary costing into unit costs and deletes that costing.
 */
namespace PPS.Produktionsartikel;
public class Produktionsartikel
{
    /// <summary>
    /// Copies matchcode, description, validity range, routing ID and version from the routing into
    /// a new base article of type Produktionsartikel with stock keeping enabled.
    /// </summary>
    public static WaWi.Artikel.Artikelstamm.Basisartikel BasisArtikelAnlegen(PPS.Planung.Technologien.Technologie tech)
    {
        try
        {
            WaWi.Artikel.Artikelstamm.Basisartikel artikel = new WaWi.Artikel.Artikelstamm.Basisartikel(WindowsControlLibrary.Benutzerverwaltung.User.Current);
            artikel.Matchcode = tech.Suchbegriff;
            artikel.DefaultVariante.Bezeichnung = tech.Bezeichnung;
            artikel.BruttoNetto = WindowsControlLibrary.Belege.BruttoNetto.Netto;
            artikel.DefaultVariante.GültigAb = tech.GültigAb;
            artikel.DefaultVariante.GültigBis = tech.GültigBis;
            artikel.DefaultVariante.SaveTechnologieID(tech.ID);
            // Without a lot size the PPS unit stays as the Basisartikel constructor left it.
            if (tech.Losgröße != null)
            {
                artikel.PPSEinheit = tech.Losgröße.AktEinheit;
            }
            artikel.Version = tech.Version.ToString();
            artikel.Bestandführung = true;
            artikel.ArtikelTyp = WaWi.Artikel.Artikelstamm.ArtikelTyp.Produktionsartikel;
            artikel.UpdateTechnologie = false;
            // An empty article number leaves the routing's number unchanged.
            if (artikel.DefaultVariante.Artikelnummer != "")
            {
                tech.TechnologieNummer = artikel.DefaultVariante.Artikelnummer;
            }
            return artikel;
        }
        catch (DatabaseLibrary.ZephirDuplicateEntryException)
        {
            throw new System.ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Zu dieser Nummer existiert bereits ein Datensatz eines Produktionsartikels!\nBitte wählen Sie eine andere Nummer aus!"));
        }
    }

    /// <summary>
    /// Overwrites the article's description, matchcode and number with the routing's values and
    /// then saves the article.
    /// </summary>
    public static void BasisArtikelMitTechAbgleichen(WaWi.Artikel.Artikelstamm.Basisartikel ba, PPS.Planung.Technologien.Technologie tech)
    {
        ba.DefaultVariante.Bezeichnung = tech.Bezeichnung;
        ba.Matchcode = tech.Suchbegriff;
        ba.DefaultVariante.Artikelnummer = tech.Nummer;
        ba.UpdateTechnologie = false;
        if (tech.Losgröße != null)
        {
            // This compares references, not values, so any different unit object is logged. The
            // log entry is written before the assignment so that it can name the old and the new
            // unit.
            if (!ReferenceEquals(ba.PPSEinheit, tech.Losgröße.AktEinheit))
            {
                PPS.Planung.Technologien.Logging.History.SaveLogInfo("Messgröße von " + ba.PPSEinheit + " in " + tech.Losgröße.AktEinheit + " geändert", tech, PPS.Planung.Technologien.Logging.HistoryTables.Technologie);
            }
            ba.PPSEinheit = tech.Losgröße.AktEinheit;
        }
        ba.Save();
    }

    /// <summary>
    /// A null routing yields false instead of throwing, so callers can use this as a plain check.
    /// </summary>
    public static bool HasTechVariantenZuO(PPS.Planung.Technologien.Technologie tech)
    {
        if (tech == null)
        {
            return false;
        }
        string sql = "SELECT COUNT(*) FROM varianten v, technologie t WHERE t.kopienummer = 0 AND t.atechnologienummer = ? AND t.technologieID = v.technologieID";
        // Any count above zero gives true; for example, two linked variants return true.
        return System.Convert.ToInt32(DatabaseLibrary.DbConnection.Current.gettext(sql, new DatabaseLibrary.Parameter[] { new DatabaseLibrary.Parameter("atechnologienummer", tech.TechnologieNummer) })) > 0;
    }

    public static WaWi.Artikel.Artikelstamm.Basisartikel LoadBasisArtikelByTech(PPS.Planung.Technologien.Technologie tech)
    {
        if (tech == null)
        {
            throw new System.ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Technologie nicht initialisiert!"));
        }
        // This check ensures that the join below finds at least one variant row before getScalar
        // is converted to an int.
        if (!HasTechVariantenZuO(tech))
        {
            throw new System.ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Technologie wird nicht von einem Basisartikel referenziert!"));
        }
        // Same join as the count query. The variant found is loaded and its base article is
        // returned.
        string sql = "SELECT v.variantenID FROM varianten v, technologie t WHERE t.kopienummer=0 AND t.atechnologienummer=? AND t.technologieID=v.technologieID";
        return WaWi.Artikel.Artikelstamm.Variante.Load(System.Convert.ToInt32(DatabaseLibrary.DbConnection.Current.getScalar(sql, new DatabaseLibrary.Parameter[] { new DatabaseLibrary.Parameter("aTechnologieNummer", tech.TechnologieNummer) }))).BasisArtikel;
    }

    public static WaWi.Artikel.Artikelstamm.Variante LoadVarianteByTech(PPS.Planung.Technologien.Technologie technologie)
    {
        if (technologie == null)
        {
            throw new System.ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Technologie nicht initialisiert!"));
        }
        if (!HasTechVariantenZuO(technologie))
        {
            throw new System.ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Technologie wird nicht von einem Basisartikel referenziert!"));
        }
        // The check above uses the routing-number join, but this query matches a different key:
        // the variant whose aAddon equals the routing's Kürzel under the routing's BasisArtikel.
        string sql = "SELECT variantenID FROM varianten v WHERE aAddon=? AND BasisArtikelID=? ";
        return WaWi.Artikel.Artikelstamm.Variante.Load(System.Convert.ToInt32(DatabaseLibrary.DbConnection.Current.getScalar(sql, new DatabaseLibrary.Parameter[] { new DatabaseLibrary.Parameter("aAddon", technologie.Kürzel), new DatabaseLibrary.Parameter("BasisArtikelID", technologie.BasisArtikel.ID) })));
    }

    public static WaWi.Artikel.Artikelstamm.Fertigungskosten VerkaufsPreisKalkulation(WaWi.Artikel.Artikelstamm.Basisartikel artikel, decimal menge)
    {
        WaWi.Artikel.Artikelstamm.Fertigungskosten kosten = null;
        // The routing is the one referenced by the article's default variant, not one passed in by
        // the caller.
        PPS.Planung.Technologien.Technologie technologie = new PPS.Planung.Technologien.Technologie(artikel.DefaultVariante.TechnologieID);
        // The requested quantity is read in the routing's current lot-size unit. Without a lot
        // size there is no quantity and no costing is created.
        WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit kalkMenge = technologie.Losgröße != null ? new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(menge, technologie.Losgröße.AktEinheit) : null;
        PPS.Planung.Technologien.Kalkulation.Kalkulation kalkulation = null;
        System.Text.StringBuilder meldungen = new System.Text.StringBuilder();
        // A non-certified status only adds a warning; costing still goes ahead.
        if (technologie.Status != PPS.Enumerations.TechnologieStatus.Zertifiziert)
        {
            meldungen.Append(WindowsControlLibrary.Globalization.Sprachtools.Translate("Technologie ist nicht zertifiziert (Status \"{0}\").\r\n", WindowsControlLibrary.Globalization.Sprachtools.Translate(technologie.Status.ToString())));
        }
        // The order matters: missing work steps is reported first, then a missing lot size, and
        // only if both are present is a costing created, which may append its own messages.
        if (technologie.Positioncollection.Count == 0)
        {
            meldungen.Append(WindowsControlLibrary.Globalization.Sprachtools.Translate("Technologie hat keine Arbeitsgänge.\r\n"));
        }
        else if (kalkMenge == null)
        {
            meldungen.Append(WindowsControlLibrary.Globalization.Sprachtools.Translate("Technologie hat keine Losgröße.\r\n"));
        }
        else
        {
            kalkulation = Daten.Pps.VerweisManager.Instanz.CreateKalkulation(null, kalkMenge, technologie, false, meldungen);
        }
        // If a costing exists but there are warnings, Cancel returns null. Without a costing, any
        // answer other than OK returns null. OK continues, but the block below then skips
        // everything and null is returned too.
        if (meldungen.Length > 0 || kalkulation == null)
        {
            if (kalkulation != null)
            {
                if (Daten.VerweisManager.SendMessage(meldungen.ToString(), "Kalkulation - Warnung", null, Daten.MessageOptions.OkCancel, null, Daten.MessageOutput.Dialog) != Daten.MessageOption.Ok)
                {
                    return kosten;
                }
            }
            else if (Daten.VerweisManager.SendMessage(meldungen.ToString(), "Fehler beim Kalkulieren aufgetreten. Kalkulation abgebrochen.", null, null, null, Daten.MessageOutput.Dialog) != Daten.MessageOption.Ok)
            {
                return kosten;
            }
        }
        try
        {
            // Only a costing with a valid database ID is processed; otherwise kosten stays null.
            if (kalkulation != null && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(kalkulation.ID))
            {
                DatabaseLibrary.DbConnection.Current.BeginTransaction_OBSOLETE();
                kalkulation.CheckPositionZumKalkulieren();
                kalkulation.Status = false;
                kalkulation.SaveDateLastKalk();
                // Without any quantity tier there is nothing to price, so the transaction is
                // rolled back and null returned.
                if (kalkulation.KalkulationCollection.Count == 0)
                {
                    DatabaseLibrary.DbConnection.Current.Rollback_OBSOLETE();
                    return null;
                }
                // Only the first tier is used, and each total is divided by its start quantity to
                // get unit costs. For example, SelbstkostenMitZuschlag 500 with MengeAb 50 gives
                // 10.
                PPS.Planung.Technologien.Kalkulation.KalkMengenStaffel staffel = kalkulation.KalkulationCollection[0];
                decimal mengeAb = staffel.MengeAb.Wert;
                kosten = new WaWi.Artikel.Artikelstamm.Fertigungskosten(
                    mengeAb,
                    staffel.Faktor,
                    staffel.SelbstkostenMitZuschlag / mengeAb,
                    staffel.GesamtKostenMaterialMitZuschlag / mengeAb,
                    staffel.GesamtKostenLohnMitZuschlag / mengeAb,
                    staffel.GesamtKostenMaschineMitZuschlag / mengeAb,
                    staffel.GesamtKostenFremdleistungMitZuschlag / mengeAb,
                    artikel.DefaultVariante.ID,
                    kalkulation.ID);
                // After recording the transfer date, the costing is deleted; the returned
                // Fertigungskosten still carries its ID.
                kalkulation.SaveDateLastWaWiÜbernahme();
                kalkulation.LeaveEditmode();
                kalkulation.Delete();
                DatabaseLibrary.DbConnection.Current.Commit_OBSOLETE();
            }
            return kosten;
        }
        catch (System.Exception ex)
        {
            DatabaseLibrary.DbConnection.Current.Rollback_OBSOLETE();
            Daten.VerweisManager.SendMessage(ex.Message, WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Kalkulieren aufgetreten!"), null, null, null, Daten.MessageOutput.Log);
            return kosten;
        }
    }
}
