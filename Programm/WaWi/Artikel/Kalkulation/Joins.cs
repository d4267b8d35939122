/*
 * Builds the standard table join graph of a user report, in one of two shapes chosen by the
 * catalog flag. Without the flag, the report starts at variants and fans out through the base
 * article to categories, manufacturer, supplier, images, long and short texts and production unit.
 * With the flag, it starts at supplier article master rows and reaches variants, supplier,
 * categories and the supplier's address. Each join names an earlier join as its parent, so joins
 * are created and added parent first, after the report itself has been saved. At the end, every
 * join in the report is saved.
 */
using WaWi.Berichtsgenerator;
using Fenvito.Dal.Schema;

namespace WaWi.Artikel.Kalkulation
{
    public sealed class Joins
    {
        /// <summary>
        /// No instances are created; the class only carries the static method below.
        /// </summary>
        private Joins()
        {
        }

        /// <summary>
        /// The method only appends to report.TableJoins and removes nothing, so calling it twice on
        /// the same report adds a second set of joins with the same aliases.
        /// </summary>
        public static void StandardJoinsEinfügen(BenutzerReport report, bool iskatalog)
        {
            report.Save(); // zu einer zuweisung von Benutzerlistenfeld notwendig

            if (!iskatalog)
            {
                // Variants are the root table of this branch: no join type, parent or column is
                // set, and every later join here descends from it.
                TableJoin joinvariante = new(report);
                joinvariante.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Varianten).CreateAlias("var");
                report.TableJoins.Add(joinvariante);

                TableJoin joinbasisartikel = new(report);
                joinbasisartikel.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Basisartikel).CreateAlias("ba");
                // Inner join on the variant's BasisArtikelID, so a variant without a matching base
                // article drops out of the report; all following joins are left joins and keep
                // rows whose partner is missing.
                joinbasisartikel.JoinType = JoinType.InnerJoin;
                joinbasisartikel.JoinTabelle = joinvariante;
                joinbasisartikel.JoinColumn = joinvariante.GetBoundBenutzerlistenFeld(Tables.Varianten.BasisArtikelID);
                report.TableJoins.Add(joinbasisartikel);

                TableJoin joinartikelkategorienzuordnung = new(report);
                joinartikelkategorienzuordnung.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Artikelkategorienzuordnung).CreateAlias("akz");
                joinartikelkategorienzuordnung.JoinType = JoinType.LeftJoin;
                joinartikelkategorienzuordnung.JoinTabelle = joinbasisartikel;
                // Here the bound field is the mapping table's own BasisArtikelID, taken from the
                // new join, whereas the manufacturer and supplier joins bind a column of the
                // parent base article.
                joinartikelkategorienzuordnung.JoinColumn = joinartikelkategorienzuordnung.GetBoundBenutzerlistenFeld(Tables.Artikelkategorienzuordnung.BasisArtikelID);
                report.TableJoins.Add(joinartikelkategorienzuordnung);

                TableJoin joinkategorien = new(report);
                joinkategorien.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Kategorien).CreateAlias("kat");
                joinkategorien.JoinType = JoinType.LeftJoin;
                joinkategorien.JoinTabelle = joinartikelkategorienzuordnung;
                // Categories are reached through the mapping table, so a base article with several
                // category assignments yields one report row per assignment.
                joinkategorien.JoinColumn = joinartikelkategorienzuordnung.GetBoundBenutzerlistenFeld(Tables.Artikelkategorienzuordnung.KategorienID);
                report.TableJoins.Add(joinkategorien);

                TableJoin joinhersteller = new(report);
                // Kunden is joined twice, as he for the default manufacturer and li for the
                // default supplier; the distinct aliases keep the two sets of customer columns
                // apart.
                joinhersteller.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Kunden).CreateAlias("he");
                joinhersteller.JoinType = JoinType.LeftJoin;
                joinhersteller.JoinTabelle = joinbasisartikel;
                joinhersteller.JoinColumn = joinbasisartikel.GetBoundBenutzerlistenFeld(Tables.Basisartikel.DefaultHerstellerID);
                report.TableJoins.Add(joinhersteller);

                TableJoin joinlieferant = new(report);
                joinlieferant.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Kunden).CreateAlias("li");
                joinlieferant.JoinType = JoinType.LeftJoin;
                joinlieferant.JoinTabelle = joinbasisartikel;
                joinlieferant.JoinColumn = joinbasisartikel.GetBoundBenutzerlistenFeld(Tables.Basisartikel.DefaultLieferantID);
                report.TableJoins.Add(joinlieferant);

                TableJoin joinbilder = new(report);
                // Images bind their own BasisArtikelID against the base article, so several images
                // per base article multiply the rows in the same way as categories.
                joinbilder.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.BasisartikelBilder).CreateAlias("bab");
                joinbilder.JoinType = JoinType.LeftJoin;
                joinbilder.JoinTabelle = joinbasisartikel;
                joinbilder.JoinColumn = joinbilder.GetBoundBenutzerlistenFeld(Tables.BasisartikelBilder.BasisArtikelID);
                report.TableJoins.Add(joinbilder);

                TableJoin joinlangtextzuordnung = new(report);
                // Textzuordnung and Sprachtext each appear twice, ltz and lt for the long
                // description and ktz and kt for the short one; each pair is chained from the base
                // article's own text ID.
                joinlangtextzuordnung.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Textzuordnung).CreateAlias("ltz");
                joinlangtextzuordnung.JoinType = JoinType.LeftJoin;
                joinlangtextzuordnung.JoinTabelle = joinbasisartikel;
                joinlangtextzuordnung.JoinColumn = joinbasisartikel.GetBoundBenutzerlistenFeld(Tables.Basisartikel.LangbeschrID);
                report.TableJoins.Add(joinlangtextzuordnung);

                TableJoin joinlangtext = new(report);
                joinlangtext.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Sprachtext).CreateAlias("lt");
                joinlangtext.JoinType = JoinType.LeftJoin;
                joinlangtext.JoinTabelle = joinlangtextzuordnung;
                joinlangtext.JoinColumn = joinlangtext.GetBoundBenutzerlistenFeld(Tables.Sprachtext.TexteID);
                report.TableJoins.Add(joinlangtext);

                TableJoin joinkurztextzuordnung = new(report);
                joinkurztextzuordnung.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Textzuordnung).CreateAlias("ktz");
                joinkurztextzuordnung.JoinType = JoinType.LeftJoin;
                joinkurztextzuordnung.JoinTabelle = joinbasisartikel;
                joinkurztextzuordnung.JoinColumn = joinbasisartikel.GetBoundBenutzerlistenFeld(Tables.Basisartikel.KurzBeschrID);
                report.TableJoins.Add(joinkurztextzuordnung);

                TableJoin joinkurztext = new(report);
                joinkurztext.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Sprachtext).CreateAlias("kt");
                joinkurztext.JoinType = JoinType.LeftJoin;
                joinkurztext.JoinTabelle = joinkurztextzuordnung;
                joinkurztext.JoinColumn = joinkurztext.GetBoundBenutzerlistenFeld(Tables.Sprachtext.TexteID);
                report.TableJoins.Add(joinkurztext);

                TableJoin joinppseinheit = new(report);
                // The production unit hangs directly off the base article via its PPSEinheitID.
                joinppseinheit.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Ppseinheit).CreateAlias("pps");
                joinppseinheit.JoinType = JoinType.LeftJoin;
                joinppseinheit.JoinColumn = joinbasisartikel.GetBoundBenutzerlistenFeld(Tables.Basisartikel.PPSEinheitID);
                joinppseinheit.JoinTabelle = joinbasisartikel;
                report.TableJoins.Add(joinppseinheit);
            }
            else if(iskatalog)
            {
                // In the catalog branch the supplier article master, alias las, is the root and
                // carries no join type or parent.
                TableJoin joinkundenartikelstamm = new(report);
                joinkundenartikelstamm.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Lieferantenartikelstamm).CreateAlias("las");
                report.TableJoins.Add(joinkundenartikelstamm);
                
                TableJoin joinvariante = new(report);
                joinvariante.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Varianten).CreateAlias("var");
                // Left join, so master rows whose VariantenID has no matching variant stay in the
                // report.
                joinvariante.JoinType = JoinType.LeftJoin;
                joinvariante.JoinTabelle = joinkundenartikelstamm;
                joinvariante.JoinColumn = joinkundenartikelstamm.GetBoundBenutzerlistenFeld(Tables.Lieferantenartikelstamm.VariantenID);
                report.TableJoins.Add(joinvariante);

                TableJoin joinlieferant = new(report);
                joinlieferant.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Kunden).CreateAlias("li");
                joinlieferant.JoinType = JoinType.LeftJoin;
                joinlieferant.JoinTabelle = joinkundenartikelstamm;
                joinlieferant.JoinColumn = joinkundenartikelstamm.GetBoundBenutzerlistenFeld(Tables.Lieferantenartikelstamm.LieferantID);
                report.TableJoins.Add(joinlieferant);

                TableJoin joinartikelkategorienzuordnung = new(report);
                joinartikelkategorienzuordnung.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Lieferantenartikelkategorienzuordnung).CreateAlias("lkz");
                joinartikelkategorienzuordnung.JoinType = JoinType.LeftJoin;
                joinartikelkategorienzuordnung.JoinTabelle = joinkundenartikelstamm;
                // The supplier category mapping binds its own LieferantenArtikelstammID against
                // the root, so categories are reached per master row, not per variant.
                joinartikelkategorienzuordnung.JoinColumn = joinartikelkategorienzuordnung.GetBoundBenutzerlistenFeld(Tables.Lieferantenartikelkategorienzuordnung.LieferantenArtikelstammID);
                report.TableJoins.Add(joinartikelkategorienzuordnung);

                TableJoin joinkategorien = new(report);
                joinkategorien.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Kategorien).CreateAlias("kat");
                joinkategorien.JoinType = JoinType.LeftJoin;
                joinkategorien.JoinTabelle = joinartikelkategorienzuordnung;
                joinkategorien.JoinColumn = joinartikelkategorienzuordnung.GetBoundBenutzerlistenFeld(Tables.Lieferantenartikelkategorienzuordnung.KategorienID);
                report.TableJoins.Add(joinkategorien);

                // The address lies two steps from the root: from las to the supplier li via
                // LieferantID, then from li's AnschriftID to Anschrift.
                TableJoin joinstandardadresse = new(report);
                joinstandardadresse.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Tables.Anschrift).CreateAlias("an");
                joinstandardadresse.JoinType = JoinType.LeftJoin;
                joinstandardadresse.JoinTabelle = joinlieferant;
                joinstandardadresse.JoinColumn = joinlieferant.GetBoundBenutzerlistenFeld(Tables.Kunden.AnschriftID);
                report.TableJoins.Add(joinstandardadresse);
            }

            // This saves every join now held in report.TableJoins, including any added before this
            // call, and runs only after all parents and columns have been assigned.
            foreach (TableJoin item in report.TableJoins)
            {
                item.Save();
            }
        }
    }
}
