/*
 * Holds the settings of a bulk recalculation that shifts the purchase prices (EKP) of the articles
 * a user report selects and recomputes their sale price lists (VKP) with a Kalkulationsschema. The
 * settings are saved and loaded as a record through GetSaveParameter and LoadFieldsRaw.
 * GetVorschauListe runs the report's query and builds one Ergebnis per row with the new EKP. It
 * then calls GetVkpErgebnisse, which fills the old and new VKP on loaded objects that are never
 * saved. Übernehmen rebuilds that list inside a transaction and writes it back, either to catalog
 * items and their discount tiers or to variants and base articles. For variants, preview and
 * write-back choose the schema by the same three-way rule on KalkulationsSchemaAnwendung.
 */
using System;
using System.Collections.Generic;
using Fenvito.Dal.Schema;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Rabatte;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Berichtsgenerator;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WaWi.Artikel.Kalkulation
{
    public class Mehrfachkalkulation : LockableDatensatz
    {
        //Felder
        private BenutzerReport bericht;
        /// <summary>
        /// Rule for shifting the EKP; GetVorschauListe, GetVorschauListeVK and Übernehmen all
        /// branch on it.
        /// </summary>
        private EkpKalkulationsArt ekpKalkulationsArt = EkpKalkulationsArt.ProzentAufschlagen;
        /// <summary>
        /// Operand of that rule: passed to FMath for the Prozent rules, added or subtracted
        /// directly for the Euro rules.
        /// </summary>
        private decimal ekpKalkulationsWert;
        /// <summary>
        /// Default schema; may be null, which is saved as -1. Übernehmen refuses null when the mode
        /// is ImmerVorgabe or NurVorgabeWennKeinEigenes.
        /// </summary>
        private Kalkulationsschema schema;
        /// <summary>
        /// Chooses between the default schema and the base article's own one; the three cases are
        /// spelled out in GetVkpErgebnisse.
        /// </summary>
        private KalkulationsSchemaAnwendung kalkulationsSchemaAnwendung = KalkulationsSchemaAnwendung.NurVorgabeWennKeinEigenes;
        /// <summary>
        /// When true the report rows are read and written as supplier catalog items instead of
        /// variants.
        /// </summary>
        private bool iskatalog = false;

        #region Properties
        public EkpKalkulationsArt EkpKalkulationsArt
        {
            get
            {
                return ekpKalkulationsArt;
            }

            set
            {
                ekpKalkulationsArt = value;
            }
        }

        public decimal EkpKalkulationsWert
        {
            get
            {
                return ekpKalkulationsWert;
            }

            set
            {
                ekpKalkulationsWert = value;
            }
        }

        public Kalkulationsschema Kalkulationsschema
        {
            get
            {
                return schema;
            }

            set
            {
                schema = value;
            }
        }

        public bool IsKatalog
        {
            get
            {
                return iskatalog;
            }

            set
            {
                iskatalog = value;
            }
        }

        public KalkulationsSchemaAnwendung KalkulationsSchemaAnwendung
        {
            get
            {
                return kalkulationsSchemaAnwendung;
            }

            set
            {
                kalkulationsSchemaAnwendung = value;
            }
        }
        #endregion
        /// <summary>
        /// Binds the record to its table; the caption goes through Sprachtools.Translate.
        /// </summary>
        public override TableDefinition TableDefinition { get; } = new TableDefinition(
            Fenvito.Dal.Schema.Tables.Mehrfachkalkulation,
            Sprachtools.Translate("Mehrfachkalkulation"));

        //Konstruktoren
        public Mehrfachkalkulation(BenutzerReport bericht)
        {
            // Settings keep their field defaults; only the report is attached.
            this.bericht = bericht;
        }

        /// <summary>
        /// Passes the ID to the base constructor; bericht stays null here, so a later save leaves
        /// out the Bericht parameter.
        /// </summary>
        public Mehrfachkalkulation(int id) : base(id, true)
        {
        }

        /// <summary>
        /// Copies every setting but the report from another instance; the schema reference is
        /// shared, not cloned.
        /// </summary>
        public Mehrfachkalkulation(Mehrfachkalkulation mehrfachkalk, BenutzerReport bericht)
        {
            this.bericht = bericht;
            EkpKalkulationsArt = mehrfachkalk.EkpKalkulationsArt;
            EkpKalkulationsWert = mehrfachkalk.EkpKalkulationsWert;
            KalkulationsSchemaAnwendung = mehrfachkalk.KalkulationsSchemaAnwendung;
            Kalkulationsschema = mehrfachkalk.Kalkulationsschema;
            IsKatalog = mehrfachkalk.IsKatalog;
        }

        //Methoden
        protected override Parameter[] GetSaveParameter()
        {
            // -1 stands for no schema; LoadFieldsRaw maps it back to null.
            int Schemaid = -1;
            if (Kalkulationsschema != null)
            {
                Schemaid = Kalkulationsschema.ID;
            }
            // The two arrays differ only in the leading Bericht parameter.
            if (bericht != null)
            {
                return new Parameter[]{
                    new Parameter("Bericht", bericht.ID),
                    new Parameter("EkpKalkulationsArt", EkpKalkulationsArt),
                    new Parameter("EkpKalkulationsWert",EkpKalkulationsWert),
                    new Parameter("KalkulationsSchema", Schemaid),
                    new Parameter("KalkulationsAnwendung", KalkulationsSchemaAnwendung),
                    new Parameter("bKatalogArtikel", IsKatalog)};
            }
            else
            {
                return new Parameter[]{
                    new Parameter("EkpKalkulationsArt", EkpKalkulationsArt),
                    new Parameter("EkpKalkulationsWert",EkpKalkulationsWert),
                    new Parameter("KalkulationsSchema", Schemaid),
                    new Parameter("KalkulationsAnwendung", KalkulationsSchemaAnwendung),
                    new Parameter("bKatalogArtikel", IsKatalog)};
            }
        }

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            // Rule and value go straight into the backing fields; the rest goes through the
            // properties, whose setters only assign fields.
            ekpKalkulationsArt = EkpKalkulationsArt.GetByID(rd.GetInt32("EkpKalkulationsArt"));
            ekpKalkulationsWert = rd.GetDecimal("EkpKalkulationsWert");
            // A new collection is built on every load only to resolve the stored schema ID.
            KalkulationsschemenCollection temp = new KalkulationsschemenCollection();
            // Matches the -1 written by GetSaveParameter for a missing schema.
            if (rd.GetInt32("KalkulationsSchema") == -1)
            {
                Kalkulationsschema = null;
            }
            else
            {
                Kalkulationsschema = temp.GetByID(rd.GetInt32("KalkulationsSchema"));
            }
            KalkulationsSchemaAnwendung = KalkulationsSchemaAnwendung.GetByID(rd.GetInt32("KalkulationsAnwendung"));
            IsKatalog = rd.GetBoolean("bKatalogArtikel");
        }

        /// <summary>
        /// Builds the preview rows for the report's selection; islas picks the catalog query,
        /// otherwise the variant query is used. Each row gets its new EKP rounded to two places and
        /// its VKP lists from GetVkpErgebnisse. Nothing is saved here.
        /// </summary>
        public Ergebnis[] GetVorschauListe(BenutzerReport bericht, bool islas)
        {
            List<BoundBenutzerlistenFeld> Felder = new List<BoundBenutzerlistenFeld>();
            VariantenTable var = new VariantenTable("var");
            if (islas)
            {
                LieferantenartikelstammTable las = new LieferantenartikelstammTable("las");

                // The variant key is read in the catalog query too, because GetVkpErgebnisse
                // computes prices on the variant, not on the catalog item.
                BoundBenutzerlistenFeld pk_variante = bericht.TableJoins["var"].GetBoundBenutzerlistenFeld(var.VariantenID);
                BoundBenutzerlistenFeld ArtikelBezeichnung = bericht.TableJoins["las"].GetBoundBenutzerlistenFeld(las.aBezeichnung1);
                BoundBenutzerlistenFeld ArtikelID = bericht.TableJoins["las"].GetBoundBenutzerlistenFeld(las.LieferantenArtikelstammID);
                BoundBenutzerlistenFeld OldEkp = bericht.TableJoins["las"].GetBoundBenutzerlistenFeld(las.fpPreis);

                Felder.Add(pk_variante);
                Felder.Add(ArtikelBezeichnung);
                Felder.Add(OldEkp);
                Felder.Add(ArtikelID);

                // The generated query exposes only the fields added above, and each one is read
                // back by its Alias.
                Querygenerator QueryGen = new Querygenerator(bericht, Felder, new List<string>(), 0, System.Windows.Forms.SortOrder.None);
                List<Ergebnis> ergebnisse = new List<Ergebnis>();

                using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(QueryGen.QueryString))
                {
                    while (rd.Read())
                    {
                        Ergebnis erg = new Ergebnis();
                        erg.ArtikelBezeichnung = rd.GetString(ArtikelBezeichnung.Alias);
                        // Catalog rows carry no schema text.
                        erg.Kalkulationsschema = "";
                        // Here ArtikelID is the catalog item's ID; GetVkpErgebnisse is given the
                        // variant's ID for the time of its call.
                        erg.ArtikelID = rd.GetInt32(ArtikelID.Alias);
                        erg.OldEkp = rd.GetDecimal(OldEkp.Alias);
                        // Example for EuroAbschlagen with value 15: OldEkp 12.50 gives NewEkp
                        // -2.50. The negative value is kept in the row and is floored at 0 only
                        // where it is assigned to an article.
                        if (EkpKalkulationsArt == EkpKalkulationsArt.ProzentAufschlagen)
                        {
                            erg.NewEkp = FMath.ProzentAufschlagen(erg.OldEkp, ekpKalkulationsWert);
                        }
                        else if (EkpKalkulationsArt == EkpKalkulationsArt.ProzentAbschlagen)
                        {
                            erg.NewEkp = FMath.ProzentAbschlagen(erg.OldEkp, ekpKalkulationsWert);
                        }
                        else if (EkpKalkulationsArt == EkpKalkulationsArt.EuroAufschlagen)
                        {
                            erg.NewEkp = erg.OldEkp + ekpKalkulationsWert;
                        }
                        else if (EkpKalkulationsArt == EkpKalkulationsArt.EuroAbschlagen)
                        {
                            erg.NewEkp = erg.OldEkp - ekpKalkulationsWert;
                        }
                        else throw new NotImplementedException(Sprachtools.Translate("Kalkulationsart nicht unterstützt."));
                        // Rounding happens after the rule, so percentage results are stored with
                        // two decimals.
                        erg.NewEkp = FMath.Round(erg.NewEkp, 2);
                        erg.ArtikelID = rd.GetInt32(pk_variante.Alias);
                        GetVkpErgebnisse(erg);
                        // Restored so that Übernehmen loads the catalog item by this ID.
                        erg.ArtikelID = rd.GetInt32(ArtikelID.Alias);
                        ergebnisse.Add(erg);
                    }
                }
                return ergebnisse.ToArray();
            }
            else
            {
                BasisartikelTable ba = new BasisartikelTable("ba");
                BoundBenutzerlistenFeld pk_variante = bericht.TableJoins["var"].GetBoundBenutzerlistenFeld(var.VariantenID);
                BoundBenutzerlistenFeld ArtikelBezeichnung = bericht.TableJoins["var"].GetBoundBenutzerlistenFeld(var.aBez);
                BoundBenutzerlistenFeld OldEKPmanuell = bericht.TableJoins["var"].GetBoundBenutzerlistenFeld(var.fpEKPManuell);
                BoundBenutzerlistenFeld OldLEkp = bericht.TableJoins["var"].GetBoundBenutzerlistenFeld(var.fpLetzterEKP);
                BoundBenutzerlistenFeld OldEkpHauptlief = bericht.TableJoins["var"].GetBoundBenutzerlistenFeld(var.fpLetzterEKPHauptlief);
                BoundBenutzerlistenFeld Schema = bericht.TableJoins["ba"].GetBoundBenutzerlistenFeld(ba.eEKPSchema);
                BoundBenutzerlistenFeld KalkSchema = bericht.TableJoins["ba"].GetBoundBenutzerlistenFeld(ba.aLetztesKalkulationsschema);

                Felder.Add(pk_variante);
                Felder.Add(ArtikelBezeichnung);
                Felder.Add(OldEKPmanuell);
                Felder.Add(OldLEkp);
                Felder.Add(OldEkpHauptlief);
                Felder.Add(Schema);
                Felder.Add(KalkSchema);

                // Set on the caller's report object, so it stays set after this call;
                // GetVorschauListeVK does not set it.
                bericht.EindeutigeDatensätze = true;
                Querygenerator QueryGen = new Querygenerator(bericht, Felder, new List<string>(), 0, System.Windows.Forms.SortOrder.None);
                List<Ergebnis> ergebnisse = new List<Ergebnis>();

                using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(QueryGen.QueryString))
                {
                    while (rd.Read())
                    {
                        Ergebnis erg = new Ergebnis();
                        erg.ArtikelBezeichnung = rd.GetString(ArtikelBezeichnung.Alias);
                        // Shows the schema last applied to the base article, as written by
                        // KalkSchemaInArtikelÜbernehmen.
                        erg.Kalkulationsschema = rd.GetString(KalkSchema.Alias);
                        erg.ArtikelID = rd.GetInt32(pk_variante.Alias);

                        // The base article's EKP schema, compared by its enum name, decides which
                        // stored EKP column is the old value. Example: a base article on
                        // ImmerLetzter takes fpLetzterEKP.
                        string s = rd.GetString(Schema.Alias);
                        if (s == EkpSchema.EkpManuell.ToString())
                        {
                            erg.OldEkp = rd.GetDecimal(OldEKPmanuell.Alias);
                        }
                        else if (s == EkpSchema.ImmerEkpHauptlieferant.ToString())
                        {
                            erg.OldEkp = rd.GetDecimal(OldEkpHauptlief.Alias);
                        }
                        else if (s == EkpSchema.ImmerLetzter.ToString())
                        {
                            erg.OldEkp = rd.GetDecimal(OldLEkp.Alias);
                        }
                        else if (s == EkpSchema.ImmerDurchschnitt.ToString())
                        {
                            // The three unsupported schemas leave OldEkp at 0 and replace the
                            // schema text with a warning. The row is still computed from 0, and
                            // Übernehmen skips such variants.
                            erg.Kalkulationsschema = "Achtung! EKP-Typ 'Durchschnittswert' wird nicht unterstützt!";
                        }
                        else if (s == EkpSchema.ImmerDurchschnittAllerEKP.ToString())
                        {
                            erg.Kalkulationsschema = "Achtung! EKP-Typ 'Durchschnittswert Aller EKP' wird nicht unterstützt!";
                        }
                        else if (s == EkpSchema.ImmerHerstellungskosten.ToString())
                        {
                            erg.Kalkulationsschema = "Achtung! EKP-Typ 'Kalkulierte Herstellungskosten' wird nicht unterstützt!";
                        }
                        else
                        {
                            // Any other schema name aborts the preview.
                            throw new NotImplementedException(Sprachtools.Translate("EKP Schema nicht unterstützt."));
                        }
                        // This chain has no final else, unlike the catalog branch, so an unknown
                        // rule leaves NewEkp at 0 instead of throwing.
                        if (EkpKalkulationsArt == EkpKalkulationsArt.ProzentAufschlagen)
                        {
                            erg.NewEkp = FMath.ProzentAufschlagen(erg.OldEkp, ekpKalkulationsWert);
                        }
                        else if (EkpKalkulationsArt == EkpKalkulationsArt.ProzentAbschlagen)
                        {
                            erg.NewEkp = FMath.ProzentAbschlagen(erg.OldEkp, ekpKalkulationsWert);
                        }
                        else if (EkpKalkulationsArt == EkpKalkulationsArt.EuroAufschlagen)
                        {
                            erg.NewEkp = erg.OldEkp + ekpKalkulationsWert;
                        }
                        else if (EkpKalkulationsArt == EkpKalkulationsArt.EuroAbschlagen)
                        {
                            erg.NewEkp = erg.OldEkp - ekpKalkulationsWert;
                        }
                        erg.NewEkp = FMath.Round(erg.NewEkp, 2);
                        // Also fills OldVkp and NewVkp for warning rows, starting from the
                        // computed NewEkp.
                        GetVkpErgebnisse(erg);
                        ergebnisse.Add(erg);
                    }
                }
                return ergebnisse.ToArray();
            }

        }

        /// <summary>
        /// Same variant query and EKP computation as the variant branch of GetVorschauListe, but it
        /// leaves EindeutigeDatensätze untouched and skips the VKP step, so OldVkp and NewVkp stay
        /// null. Here an unknown rule throws.
        /// </summary>
        public Ergebnis[] GetVorschauListeVK(BenutzerReport bericht)
        {
            List<BoundBenutzerlistenFeld> Felder = new List<BoundBenutzerlistenFeld>();

            VariantenTable var = new VariantenTable("var");
            BasisartikelTable ba = new BasisartikelTable("ba");

            BoundBenutzerlistenFeld pk_variante = bericht.TableJoins["var"].GetBoundBenutzerlistenFeld(var.VariantenID);
            BoundBenutzerlistenFeld ArtikelBezeichnung = bericht.TableJoins["var"].GetBoundBenutzerlistenFeld(var.aBez);
            BoundBenutzerlistenFeld OldEKPmanuell = bericht.TableJoins["var"].GetBoundBenutzerlistenFeld(var.fpEKPManuell);
            BoundBenutzerlistenFeld OldLEkp = bericht.TableJoins["var"].GetBoundBenutzerlistenFeld(var.fpLetzterEKP);
            BoundBenutzerlistenFeld OldEkpHauptlief = bericht.TableJoins["var"].GetBoundBenutzerlistenFeld(var.fpLetzterEKPHauptlief);
            BoundBenutzerlistenFeld Schema = bericht.TableJoins["ba"].GetBoundBenutzerlistenFeld(ba.eEKPSchema);
            BoundBenutzerlistenFeld KalkSchema = bericht.TableJoins["ba"].GetBoundBenutzerlistenFeld(ba.aLetztesKalkulationsschema);

            Felder.Add(pk_variante);
            Felder.Add(ArtikelBezeichnung);
            Felder.Add(OldEKPmanuell);
            Felder.Add(OldLEkp);
            Felder.Add(OldEkpHauptlief);
            Felder.Add(Schema);
            Felder.Add(KalkSchema);

            Querygenerator QueryGen = new Querygenerator(bericht, Felder, new List<string>(), 0, System.Windows.Forms.SortOrder.None);
            List<Ergebnis> ergebnisse = new List<Ergebnis>();

            using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(QueryGen.QueryString))
            {
                while (rd.Read())
                {
                    Ergebnis erg = new Ergebnis();
                    erg.ArtikelBezeichnung = rd.GetString(ArtikelBezeichnung.Alias);
                    erg.Kalkulationsschema = rd.GetString(KalkSchema.Alias);
                    erg.ArtikelID = rd.GetInt32(pk_variante.Alias);

                    // Same schema-to-column choice as in GetVorschauListe; unsupported schemas
                    // keep OldEkp at 0 and get a warning text.
                    string s = rd.GetString(Schema.Alias);
                    if (s == EkpSchema.EkpManuell.ToString())
                    {
                        erg.OldEkp = rd.GetDecimal(OldEKPmanuell.Alias);
                    }
                    else if (s == EkpSchema.ImmerEkpHauptlieferant.ToString())
                    {
                        erg.OldEkp = rd.GetDecimal(OldEkpHauptlief.Alias);
                    }
                    else if (s == EkpSchema.ImmerLetzter.ToString())
                    {
                        erg.OldEkp = rd.GetDecimal(OldLEkp.Alias);
                    }
                    else if (s == EkpSchema.ImmerDurchschnitt.ToString())
                    {
                        erg.Kalkulationsschema = "Achtung! EKP-Typ 'Durchschnittswert' wird nicht unterstützt!";
                    }
                    else if (s == EkpSchema.ImmerDurchschnittAllerEKP.ToString())
                    {
                        erg.Kalkulationsschema = "Achtung! EKP-Typ 'Durchschnittswert Aller EKP' wird nicht unterstützt!";
                    }
                    else if (s == EkpSchema.ImmerHerstellungskosten.ToString())
                    {
                        erg.Kalkulationsschema = "Achtung! EKP-Typ 'Kalkulierte Herstellungskosten' wird nicht unterstützt!";
                    }
                    else
                    {
                        throw new NotImplementedException(Sprachtools.Translate("EKP Schema nicht unterstützt."));
                    }
                    if (EkpKalkulationsArt == EkpKalkulationsArt.ProzentAufschlagen)
                    {
                        erg.NewEkp = FMath.ProzentAufschlagen(erg.OldEkp, ekpKalkulationsWert);
                    }
                    else if (EkpKalkulationsArt == EkpKalkulationsArt.ProzentAbschlagen)
                    {
                        erg.NewEkp = FMath.ProzentAbschlagen(erg.OldEkp, ekpKalkulationsWert);
                    }
                    else if (EkpKalkulationsArt == EkpKalkulationsArt.EuroAufschlagen)
                    {
                        erg.NewEkp = erg.OldEkp + ekpKalkulationsWert;
                    }
                    else if (EkpKalkulationsArt == EkpKalkulationsArt.EuroAbschlagen)
                    {
                        erg.NewEkp = erg.OldEkp - ekpKalkulationsWert;
                    }
                    else throw new NotImplementedException(Sprachtools.Translate("Kalkulationsart nicht unterstützt."));
                    erg.NewEkp = FMath.Round(erg.NewEkp, 2);
                    ergebnisse.Add(erg);
                }
            }
            return ergebnisse.ToArray();
        }

        /// <summary>
        /// Writes the recalculation for the report's selection in one transaction. It recomputes
        /// the preview first, so the stored values are those GetVorschauListe gives for the current
        /// data.
        /// </summary>
        public void Übernehmen(BenutzerReport bericht)
        {
            // A default schema is required for the two modes that may fall back to it, even if
            // every selected article has its own.
            if (this.Kalkulationsschema == null)
            {
                if (kalkulationsSchemaAnwendung == KalkulationsSchemaAnwendung.ImmerVorgabe ||
                        kalkulationsSchemaAnwendung == KalkulationsSchemaAnwendung.NurVorgabeWennKeinEigenes)
                {
                    throw new ZephirIllegalOperationException(Sprachtools.Translate("Sie müssen ein Kalkulationsschema auswählen"));
                }
            }
            // Set only after Commit returns, so any exception from the preview, a save or the
            // commit itself leads to a rollback in finally.
            bool rückgängig = false;
            DbConnection.Current.BeginTransaction_OBSOLETE();

            try
            {
                // Recomputed inside the transaction. For catalog rows ArtikelID is the catalog
                // item ID, for variant rows it is the variant ID.
                Ergebnis[] Artikelergebnisse = GetVorschauListe(bericht, IsKatalog);
                if (IsKatalog == true)
                {
                    foreach (Ergebnis erg in Artikelergebnisse)
                    {
                        // Edit mode is entered before fields change and left after Save.
                        Lieferantenkatalog.Lieferantenkatalog aktKat = new Lieferantenkatalog.Lieferantenkatalog(erg.ArtikelID);
                        aktKat.QueryEditmode();
                        // Negative results are floored to 0 for the list price, e.g. -2.50 is
                        // stored as 0.
                        if (erg.NewEkp >= 0)
                        {
                            aktKat.Listenpreis = erg.NewEkp;
                        }
                        else
                        {
                            aktKat.Listenpreis = 0;
                        }

                        // Purchase price tiers of this catalog item. Only tiers whose type ID is 1
                        // or 4 are shifted, but every tier is saved.
                        RabattCollection Rabattstaffeln = RabattCollection.EinkaufKatalogartikelStaffelpreise(aktKat);
                        foreach (Rabatt rabatt in Rabattstaffeln.Rabatte)
                        {
                            if (rabatt.RabattTyp.ID == 1 || rabatt.RabattTyp.ID == 4)
                            {
                                // All six price entries of a matching tier get the same rule as
                                // the EKP, applied to each entry's own value. Unlike Listenpreis,
                                // these values are neither rounded nor floored, e.g.
                                // EuroAbschlagen 15 on 10.00 stores -5.00.
                                for (int i = 0; i < 6; i++)
                                {
                                    if (EkpKalkulationsArt == EkpKalkulationsArt.ProzentAufschlagen)
                                    {
                                        rabatt.Preisliste[i] = FMath.ProzentAufschlagen(rabatt.Preisliste[i], ekpKalkulationsWert);
                                    }
                                    else if (EkpKalkulationsArt == EkpKalkulationsArt.ProzentAbschlagen)
                                    {
                                        rabatt.Preisliste[i] = FMath.ProzentAbschlagen(rabatt.Preisliste[i], ekpKalkulationsWert);
                                    }
                                    else if (EkpKalkulationsArt == EkpKalkulationsArt.EuroAufschlagen)
                                    {
                                        rabatt.Preisliste[i] = rabatt.Preisliste[i] + ekpKalkulationsWert;
                                    }
                                    else if (EkpKalkulationsArt == EkpKalkulationsArt.EuroAbschlagen)
                                    {
                                        rabatt.Preisliste[i] = rabatt.Preisliste[i] - ekpKalkulationsWert;
                                    }
                                    else throw new NotImplementedException(Sprachtools.Translate("Kalkulationsart nicht unterstützt."));
                                }
                            }
                            rabatt.Save();
                        }
                        aktKat.Save();
                        aktKat.LeaveEditmode();
                    }
                }
                else
                {
                    foreach (Ergebnis erg in Artikelergebnisse)
                    {
                        Variante var = Variante.Load(erg.ArtikelID);
                        // Variants whose base article uses an unsupported EKP schema are left
                        // unchanged; their preview rows only carry a warning.
                        if (var.BasisArtikel.EkpSchema == EkpSchema.ImmerDurchschnitt ||
                            var.BasisArtikel.EkpSchema == EkpSchema.ImmerDurchschnittAllerEKP ||
                            var.BasisArtikel.EkpSchema == EkpSchema.ImmerHerstellungskosten)
                        {
                            continue;
                        }
                        var.BasisArtikel.QueryEditmode();
                        // The base article is switched to EkpManuell before the manual EKP is set,
                        // which is the state GetVkpErgebnisse builds for the preview.
                        var.BasisArtikel.EkpSchema = EkpSchema.EkpManuell;
                        if (erg.NewEkp >= 0)
                        {
                            var.EKPmanuell = erg.NewEkp;
                        }
                        else
                        {
                            var.EKPmanuell = 0;
                        }

                        // Same schema choice as in GetVkpErgebnisse; with ImmerEigenes and no own
                        // schema the sale prices stay as they are.
                        if (kalkulationsSchemaAnwendung == KalkulationsSchemaAnwendung.ImmerVorgabe)
                        {
                            KalkSchemaInArtikelÜbernehmen(var, this.Kalkulationsschema);
                        }
                        else if (kalkulationsSchemaAnwendung == KalkulationsSchemaAnwendung.NurVorgabeWennKeinEigenes)
                        {
                            if (var.BasisArtikel.KalkulationsSchema != null)
                            {
                                KalkSchemaInArtikelÜbernehmen(var, var.BasisArtikel.KalkulationsSchema);
                            }
                            else
                            {
                                KalkSchemaInArtikelÜbernehmen(var, this.Kalkulationsschema);
                            }
                        }
                        else if (kalkulationsSchemaAnwendung == KalkulationsSchemaAnwendung.ImmerEigenes)
                        {
                            if (var.BasisArtikel.KalkulationsSchema != null)
                            {
                                KalkSchemaInArtikelÜbernehmen(var, var.BasisArtikel.KalkulationsSchema);
                            }
                        }
                        // The variant is saved before its base article.
                        var.Save();

                        var.BasisArtikel.UpdateWerkzeug = false;
                        var.BasisArtikel.Save();
                        var.BasisArtikel.LeaveEditmode();
                    }
                }
                DbConnection.Current.Commit_OBSOLETE();
                rückgängig = true;
            }
            finally
            {
                if (!rückgängig)
                {
                    DbConnection.Current.Rollback_OBSOLETE();
                }
            }
        }

        /// <summary>
        /// Computes the old and new sale price lists of a preview row on a freshly loaded variant
        /// that is changed only in memory. erg.ArtikelID must be a variant ID here, and erg.NewEkp
        /// must already be set.
        /// </summary>
        private void GetVkpErgebnisse(Ergebnis erg)
        {
            Variante var = Variante.Load(erg.ArtikelID);
            // Mirrors Übernehmen: manual EKP mode with the new EKP floored at 0, so a preview
            // value of -2.50 is calculated as 0.
            var.BasisArtikel.EkpSchema = EkpSchema.EkpManuell;
            var.EKPmanuell = Math.Max(erg.NewEkp, 0);
            // Both lists hold six entries, the same count KalkSchemaInArtikelÜbernehmen passes to
            // the schema.
            erg.OldVkp = new decimal[6];
            erg.NewVkp = new decimal[6];
            // Taken before the schema is applied, so it holds the current prices.
            var.PreisListe.CopyTo(erg.OldVkp, 0);

            // ImmerVorgabe takes the default, NurVorgabeWennKeinEigenes takes the article's own
            // schema or else the default, and ImmerEigenes takes only the own one. Example: an
            // article with its own schema under NurVorgabeWennKeinEigenes ignores the default.
            Kalkulationsschema schema = null;
            if (kalkulationsSchemaAnwendung == KalkulationsSchemaAnwendung.ImmerVorgabe)
            {
                schema = Kalkulationsschema;
            }
            else if (kalkulationsSchemaAnwendung == KalkulationsSchemaAnwendung.NurVorgabeWennKeinEigenes)
            {
                schema = var.BasisArtikel.KalkulationsSchema ?? Kalkulationsschema;
            }
            else if (kalkulationsSchemaAnwendung == KalkulationsSchemaAnwendung.ImmerEigenes)
            {
                schema = var.BasisArtikel.KalkulationsSchema;
            }

            // Without a schema the prices are not recalculated, and NewVkp equals OldVkp.
            if (schema != null)
            {
                KalkSchemaInArtikelÜbernehmen(var, schema);
            }

            var.PreisListe.CopyTo(erg.NewVkp, 0);
        }

        /// <summary>
        /// Applies a schema to a variant's price list using the first six schema values, then
        /// records the schema name on the base article. Callers set the EKP state first, since
        /// Anwenden receives the base article.
        /// </summary>
        private void KalkSchemaInArtikelÜbernehmen(Variante artikel, Kalkulationsschema schema)
        {
            // A new six-entry array is passed, so schema.Werte itself is not handed to Anwenden;
            // schema.Werte needs at least six entries.
            decimal[] werte = new decimal[6];
            for (int i = 0; i < werte.Length; i++)
            {
                werte[i] = schema.Werte[i];
            }
            decimal[] preise = schema.KalkulationsArt.Anwenden(artikel.BasisArtikel, werte);
            // The number of prices written follows the length of Anwenden's result, not the six
            // inputs.
            for (int i = 0; i < preise.Length; i++)
            {
                artikel.PreisListe[i] = preise[i];
            }
            // Read back as the schema text in the variant preview.
            artikel.BasisArtikel.LetztesKalkulationsSchema = schema.Bezeichnung;
        }
    }
}
