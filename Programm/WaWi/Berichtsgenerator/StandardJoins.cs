/*
 * Seeds a user report with a fixed tree of table joins chosen by the report's module, so the
 * report generator starts out with the tables that module normally reads. StandardJoinsEinfügen
 * picks one branch per Modul value. Each branch creates a root TableJoin that has only a table and
 * an alias, then hangs further joins beneath it. Each of those names its parent join, an inner or
 * left join type, and the foreign-key field the join runs on. Joins are appended to
 * Report.TableJoins in creation order, parents before children. With save set, the report is
 * stored first and every join in the list afterwards; without it nothing is written.
 */
using WindowsControlLibrary.Base;
using DatabaseLibrary.Dal;
using Fenvito.Dal;
using Schema = Fenvito.Dal.Schema;
using DatabaseLibrary.Base;

using WindowsControlLibrary.Berichtsgenerator;

namespace WaWi.Berichtsgenerator
{
    public sealed class StandardJoins
    {
        /// <summary>
        /// Private and empty, so no instance can be created; the class is used only through its
        /// static method.
        /// </summary>
        private StandardJoins()
        {
        }

        /// <summary>
        /// Appends the standard joins for Report.Modul to Report.TableJoins without removing
        /// anything already there. A module matched by no branch gets no new joins, but with save
        /// set the report and its existing joins are still saved. JoinColumn is always the
        /// foreign-key field, bound on whichever side holds it. It is bound on the parent when the
        /// parent points to the new table (Varianten.BasisArtikelID for ba), and on the new table
        /// when it points back (Artikelkategorienzuordnung.BasisArtikelID for akz). Report is
        /// dereferenced at once, so it cannot be null.
        /// </summary>
        public static void StandardJoinsEinfügen(BenutzerReport Report, bool save)
        {
            // The report is stored before any join is created, so with save true it is already
            // written when the loop at the end stores its joins.
            if (save)
                Report.Save();

            // Article and multi-calculation reports share one tree rooted at Varianten, with
            // Basisartikel beneath it and most lookups hanging off either var or ba.
            if (Report.Modul == Modul.Artikel || Report.Modul == Modul.Mehrfachkalkulation)
            {
                // Root of this tree: only table and alias are set, with no JoinType, JoinTabelle
                // or JoinColumn, unlike every join below it in the branch.
                TableJoin joinVariante = new TableJoin(Report);
                // The alias names this table copy inside the report. Where a table is joined more
                // than once, as Kunden under he and li or Sprachtext under lt and kt, the alias is
                // what keeps the copies apart.
                joinVariante.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Varianten).CreateAlias("var");
                Report.TableJoins.Add(joinVariante);

                TableJoin joinBasisartikel = new TableJoin(Report);
                joinBasisartikel.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Basisartikel).CreateAlias("ba");
                // Inner join: a variant whose BasisArtikelID finds no Basisartikel row drops out
                // of the result entirely, along with everything joined below ba.
                joinBasisartikel.JoinType = JoinType.InnerJoin;
                joinBasisartikel.JoinTabelle = joinVariante;
                // The foreign key lives on Varianten, so the field is bound on the parent join var
                // rather than on ba.
                joinBasisartikel.JoinColumn = joinVariante.GetBoundBenutzerlistenFeld(Schema.Tables.Varianten.BasisArtikelID);
                Report.TableJoins.Add(joinBasisartikel);

                TableJoin joinArtikelKategorieZuordnung = new TableJoin(Report);
                joinArtikelKategorieZuordnung.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Artikelkategorienzuordnung).CreateAlias("akz");
                // Left join on the mapping table, bound on its own BasisArtikelID. An article
                // without a category stays in with empty fields, while an article mapped to three
                // categories shows up as three rows.
                joinArtikelKategorieZuordnung.JoinType = JoinType.LeftJoin;
                joinArtikelKategorieZuordnung.JoinTabelle = joinBasisartikel;
                joinArtikelKategorieZuordnung.JoinColumn = joinArtikelKategorieZuordnung.GetBoundBenutzerlistenFeld(Schema.Tables.Artikelkategorienzuordnung.BasisArtikelID);
                Report.TableJoins.Add(joinArtikelKategorieZuordnung);

                TableJoin joinKategorie = new TableJoin(Report);
                joinKategorie.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Kategorien).CreateAlias("kat");
                joinKategorie.JoinType = JoinType.LeftJoin;
                joinKategorie.JoinTabelle = joinArtikelKategorieZuordnung;
                // The category is reached only through the mapping row, so a missing mapping
                // leaves kat empty instead of removing the article.
                joinKategorie.JoinColumn = joinArtikelKategorieZuordnung.GetBoundBenutzerlistenFeld(Schema.Tables.Artikelkategorienzuordnung.KategorienID);
                Report.TableJoins.Add(joinKategorie);


                TableJoin joinHersteller = new TableJoin(Report);
                // Kunden is joined twice off Basisartikel: here through DefaultHerstellerID as he,
                // and below through DefaultLieferantID as li. A report can then show both partners
                // side by side.
                joinHersteller.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Kunden).CreateAlias("he");
                joinHersteller.JoinType = JoinType.LeftJoin;
                joinHersteller.JoinTabelle = joinBasisartikel;
                joinHersteller.JoinColumn = joinBasisartikel.GetBoundBenutzerlistenFeld(Schema.Tables.Basisartikel.DefaultHerstellerID);
                Report.TableJoins.Add(joinHersteller);


                TableJoin joinLieferant = new TableJoin(Report);
                joinLieferant.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Kunden).CreateAlias("li");
                joinLieferant.JoinType = JoinType.LeftJoin;
                joinLieferant.JoinTabelle = joinBasisartikel;
                // Same table as he but reached by a different Basisartikel key, which is why the
                // alias differs.
                joinLieferant.JoinColumn = joinBasisartikel.GetBoundBenutzerlistenFeld(Schema.Tables.Basisartikel.DefaultLieferantID);
                Report.TableJoins.Add(joinLieferant);


                TableJoin joinBasisartikelBilder = new TableJoin(Report);
                // Images are bound on BasisartikelBilder.BasisArtikelID, so an article with
                // several image rows repeats once per image.
                joinBasisartikelBilder.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.BasisartikelBilder).CreateAlias("bab");
                joinBasisartikelBilder.JoinType = JoinType.LeftJoin;
                joinBasisartikelBilder.JoinTabelle = joinBasisartikel;
                joinBasisartikelBilder.JoinColumn = joinBasisartikelBilder.GetBoundBenutzerlistenFeld(Schema.Tables.BasisartikelBilder.BasisArtikelID);
                Report.TableJoins.Add(joinBasisartikelBilder);

                TableJoin joinSteuerschlüssel = new TableJoin(Report);
                joinSteuerschlüssel.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Steuerschluessel).CreateAlias("stschl");
                joinSteuerschlüssel.JoinType = JoinType.LeftJoin;
                joinSteuerschlüssel.JoinTabelle = joinBasisartikel;
                // Left join from ba through StSchlVkID; an article with no matching
                // Steuerschluessel row keeps empty stschl fields.
                joinSteuerschlüssel.JoinColumn = joinBasisartikel.GetBoundBenutzerlistenFeld(Schema.Tables.Basisartikel.StSchlVkID);

                Report.TableJoins.Add(joinSteuerschlüssel);

                TableJoin joinPPSEinheit = new TableJoin(Report);
                joinPPSEinheit.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Ppseinheit).CreateAlias("ppseinh");
                // Unlike its neighbours this is an inner join: an article whose PPSEinheitID finds
                // no Ppseinheit row is left out of the whole report.
                joinPPSEinheit.JoinType = JoinType.InnerJoin;
                joinPPSEinheit.JoinTabelle = joinBasisartikel;
                joinPPSEinheit.JoinColumn = joinBasisartikel.GetBoundBenutzerlistenFeld(Schema.Tables.Basisartikel.PPSEinheitID);
                Report.TableJoins.Add(joinPPSEinheit);

                TableJoin joinRabatte = new TableJoin(Report);
                // Discounts hang off the variant rather than the base article, matched on
                // Rabatte.VariantenID. A variant with several discount rows repeats once per row.
                joinRabatte.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Rabatte).CreateAlias("rab");
                joinRabatte.JoinType = JoinType.LeftJoin;
                joinRabatte.JoinTabelle = joinVariante;
                joinRabatte.JoinColumn = joinRabatte.GetBoundBenutzerlistenFeld(Schema.Tables.Rabatte.VariantenID);

                Report.TableJoins.Add(joinRabatte);

                TableJoin joinLagervariante = new TableJoin(Report);
                // Start of the storage chain. lv attaches to var by its own VariantenID, then lpz,
                // lb and lo each follow a foreign key held by the join above.
                joinLagervariante.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Lagervariante).CreateAlias("lv");
                joinLagervariante.JoinType = JoinType.LeftJoin;
                joinLagervariante.JoinTabelle = joinVariante;
                joinLagervariante.JoinColumn = joinLagervariante.GetBoundBenutzerlistenFeld(Schema.Tables.Lagervariante.VariantenID);
                Report.TableJoins.Add(joinLagervariante);



                TableJoin joinLagerplatz = new TableJoin(Report);
                joinLagerplatz.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Lagerplatz).CreateAlias("lpz");
                joinLagerplatz.JoinType = JoinType.LeftJoin;
                joinLagerplatz.JoinTabelle = joinLagervariante;
                // Here the key sits on Lagervariante, so the field is taken from the parent lv; lv
                // itself, by contrast, binds its own VariantenID.
                joinLagerplatz.JoinColumn = joinLagervariante.GetBoundBenutzerlistenFeld(Schema.Tables.Lagervariante.LagerplatzID);
                Report.TableJoins.Add(joinLagerplatz);


                TableJoin joinLagerbereich = new TableJoin(Report);
                joinLagerbereich.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Lagerbereich).CreateAlias("lb");
                joinLagerbereich.JoinType = JoinType.LeftJoin;
                joinLagerbereich.JoinTabelle = joinLagerplatz;
                // Bound on the parent lpz through Lagerplatz.LagerbereichID; a storage place
                // without a matching area leaves lb and lo empty.
                joinLagerbereich.JoinColumn = joinLagerplatz.GetBoundBenutzerlistenFeld(Schema.Tables.Lagerplatz.LagerbereichID);
                Report.TableJoins.Add(joinLagerbereich);

                TableJoin joinLagerort = new TableJoin(Report);
                joinLagerort.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Lagerort).CreateAlias("lo");
                joinLagerort.JoinType = JoinType.LeftJoin;
                joinLagerort.JoinTabelle = joinLagerbereich;
                joinLagerort.JoinColumn = joinLagerbereich.GetBoundBenutzerlistenFeld(Schema.Tables.Lagerbereich.LagerOrtID);
                Report.TableJoins.Add(joinLagerort);

                TableJoin joinLagereinrichtung= new TableJoin(Report);
                joinLagereinrichtung.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Lagereinrichtung).CreateAlias("lagerein");
                joinLagereinrichtung.JoinType = JoinType.LeftJoin;
                joinLagereinrichtung.JoinTabelle = joinLagerplatz;
                joinLagereinrichtung.JoinColumn = joinLagereinrichtung.GetBoundBenutzerlistenFeld(Schema.Tables.Lagereinrichtung.StandardlagerID);
                Report.TableJoins.Add(joinLagereinrichtung);


                TableJoin joinLagereinobjekte = new TableJoin(Report);
                // Single stock objects and stock planning both attach straight to var through
                // their own VariantenID. They run parallel to lv, not below it, and each matching
                // row multiplies the variant's rows.
                joinLagereinobjekte.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Lagereinzelobjekte).CreateAlias("lageinobj");
                joinLagereinobjekte.JoinType = JoinType.LeftJoin;
                joinLagereinobjekte.JoinTabelle = joinVariante;
                joinLagereinobjekte.JoinColumn = joinLagereinobjekte.GetBoundBenutzerlistenFeld(Schema.Tables.Lagereinzelobjekte.VariantenID);
                Report.TableJoins.Add(joinLagereinobjekte);

                TableJoin joinLagerplanung= new TableJoin(Report);
                joinLagerplanung.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Lagerplanung).CreateAlias("lagpl");
                joinLagerplanung.JoinType = JoinType.LeftJoin;
                joinLagerplanung.JoinTabelle = joinVariante;
                joinLagerplanung.JoinColumn = joinLagerplanung.GetBoundBenutzerlistenFeld(Schema.Tables.Lagerplanung.VariantenID);
                Report.TableJoins.Add(joinLagerplanung);

                TableJoin joinLangtext = new TableJoin(Report);
                // The long and short descriptions each use a Textzuordnung join with a Sprachtext
                // join beneath it. The separate aliases ltz/lt and ktz/kt keep the two paths apart
                // although both use the same tables.
                joinLangtext.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Textzuordnung).CreateAlias("ltz");
                joinLangtext.JoinType = JoinType.LeftJoin;
                joinLangtext.JoinTabelle = joinBasisartikel;
                // The key is on Basisartikel, so the field is bound on ba and not on ltz.
                joinLangtext.JoinColumn = joinBasisartikel.GetBoundBenutzerlistenFeld(Schema.Tables.Basisartikel.LangbeschrID);
                Report.TableJoins.Add(joinLangtext);

                TableJoin joinLangtextText = new TableJoin(Report);
                joinLangtextText.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Sprachtext).CreateAlias("lt");
                joinLangtextText.JoinType = JoinType.LeftJoin;
                joinLangtextText.JoinTabelle = joinLangtext;
                // Sprachtext is bound on its own TexteID with ltz as parent, so each matching
                // Sprachtext row adds a row for the article.
                joinLangtextText.JoinColumn = joinLangtextText.GetBoundBenutzerlistenFeld(Schema.Tables.Sprachtext.TexteID);
                Report.TableJoins.Add(joinLangtextText);

                TableJoin joinKurztext = new TableJoin(Report);
                joinKurztext.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Textzuordnung).CreateAlias("ktz");
                joinKurztext.JoinType = JoinType.LeftJoin;
                joinKurztext.JoinTabelle = joinBasisartikel;
                // Same shape as the long-description path, but starting from
                // Basisartikel.KurzBeschrID.
                joinKurztext.JoinColumn = joinBasisartikel.GetBoundBenutzerlistenFeld(Schema.Tables.Basisartikel.KurzBeschrID);
                Report.TableJoins.Add(joinKurztext);

                TableJoin joinKurztextText = new TableJoin(Report);
                joinKurztextText.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Sprachtext).CreateAlias("kt");
                joinKurztextText.JoinType = JoinType.LeftJoin;
                joinKurztextText.JoinTabelle = joinKurztext;
                joinKurztextText.JoinColumn = joinKurztextText.GetBoundBenutzerlistenFeld(Schema.Tables.Sprachtext.TexteID);
                Report.TableJoins.Add(joinKurztextText);

                // Attached to the base article. Basisartikel carries EKFaktorID, so the field is
                // bound on the Basisartikel join.
                TableJoin joinEinkaufFaktor = new TableJoin(Report);
                joinEinkaufFaktor.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Einkauffaktor).CreateAlias("ekf");
                joinEinkaufFaktor.JoinType = JoinType.LeftJoin;
                joinEinkaufFaktor.JoinTabelle = joinBasisartikel;
                joinEinkaufFaktor.JoinColumn = joinBasisartikel.GetBoundBenutzerlistenFeld(Schema.Tables.Basisartikel.EKFaktorID);
                Report.TableJoins.Add(joinEinkaufFaktor);
            }
            else if (Report.Modul == Modul.Lieferantenkatalog)
            {
                // The supplier catalogue is rooted at Lieferantenartikelstamm (las). Variant, base
                // article and supplier are reached from it by inner joins, so a catalogue entry
                // missing any of them is left out.
                TableJoin joinLieferantenKatalogArtikel = new TableJoin(Report);
                joinLieferantenKatalogArtikel.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Lieferantenartikelstamm).CreateAlias("las");
                Report.TableJoins.Add(joinLieferantenKatalogArtikel);

                TableJoin joinVariante = new TableJoin(Report);
                joinVariante.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Varianten).CreateAlias("var");
                joinVariante.JoinType = JoinType.InnerJoin;
                joinVariante.JoinTabelle = joinLieferantenKatalogArtikel;
                // The key sits on the catalogue entry, so the field is bound on las rather than on
                // var.
                joinVariante.JoinColumn = joinLieferantenKatalogArtikel.GetBoundBenutzerlistenFeld(Schema.Tables.Lieferantenartikelstamm.VariantenID);
                Report.TableJoins.Add(joinVariante);

                TableJoin joinBasisartikel = new TableJoin(Report);
                joinBasisartikel.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Basisartikel).CreateAlias("ba");
                joinBasisartikel.JoinType = JoinType.InnerJoin;
                joinBasisartikel.JoinTabelle = joinVariante;
                joinBasisartikel.JoinColumn = joinVariante.GetBoundBenutzerlistenFeld(Schema.Tables.Varianten.BasisArtikelID);
                Report.TableJoins.Add(joinBasisartikel);

                // Kunden plays the supplier here under katli, bound on las.LieferantID.
                TableJoin joinkatli = new TableJoin(Report);
                joinkatli.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Kunden).CreateAlias("katli");
                joinkatli.JoinType = JoinType.InnerJoin;
                joinkatli.JoinTabelle = joinLieferantenKatalogArtikel;
                joinkatli.JoinColumn = joinLieferantenKatalogArtikel.GetBoundBenutzerlistenFeld(Schema.Tables.Lieferantenartikelstamm.LieferantID);
                Report.TableJoins.Add(joinkatli);

                TableJoin joinArtikelKategorieZuordnung = new TableJoin(Report);
                joinArtikelKategorieZuordnung.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Artikelkategorienzuordnung).CreateAlias("akz");
                joinArtikelKategorieZuordnung.JoinType = JoinType.LeftJoin;
                joinArtikelKategorieZuordnung.JoinTabelle = joinBasisartikel;
                // Categories work as in the article branch: a left join on the mapping table's own
                // BasisArtikelID, one row per assigned category.
                joinArtikelKategorieZuordnung.JoinColumn = joinArtikelKategorieZuordnung.GetBoundBenutzerlistenFeld(Schema.Tables.Artikelkategorienzuordnung.BasisArtikelID);
                Report.TableJoins.Add(joinArtikelKategorieZuordnung);

                TableJoin joinKategorie = new TableJoin(Report);
                joinKategorie.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Kategorien).CreateAlias("kat");
                joinKategorie.JoinType = JoinType.LeftJoin;
                joinKategorie.JoinTabelle = joinArtikelKategorieZuordnung;
                joinKategorie.JoinColumn = joinArtikelKategorieZuordnung.GetBoundBenutzerlistenFeld(Schema.Tables.Artikelkategorienzuordnung.KategorienID);
                Report.TableJoins.Add(joinKategorie);

                TableJoin joinPPSEinheit = new TableJoin(Report);
                joinPPSEinheit.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Ppseinheit).CreateAlias("ppseinh");
                joinPPSEinheit.JoinType = JoinType.InnerJoin;
                joinPPSEinheit.JoinTabelle = joinBasisartikel;
                // As in the article branch, a missing Ppseinheit match removes the catalogue
                // entry.
                joinPPSEinheit.JoinColumn = joinBasisartikel.GetBoundBenutzerlistenFeld(Schema.Tables.Basisartikel.PPSEinheitID);
                Report.TableJoins.Add(joinPPSEinheit);

                TableJoin joinRabatte = new TableJoin(Report);
                joinRabatte.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Rabatte).CreateAlias("rab");
                joinRabatte.JoinType = JoinType.LeftJoin;
                // Discounts here are matched on Rabatte.LieferantenartikelID against the catalogue
                // entry, not on VariantenID as in the article branch.
                joinRabatte.JoinTabelle = joinLieferantenKatalogArtikel;
                joinRabatte.JoinColumn = joinRabatte.GetBoundBenutzerlistenFeld(Schema.Tables.Rabatte.LieferantenartikelID);

                Report.TableJoins.Add(joinRabatte);
            }

            else if (Report.Modul == Modul.Kunden || Report.Modul == Modul.Lieferanten ||
            Report.Modul == Modul.Aktionen)
            {
                // Customers, suppliers and campaigns share a tree rooted at Kunden (k). Every join
                // below it is a left join, so a Kunden row is never dropped for lack of an
                // address, contact or category.
                TableJoin joinKunden = new TableJoin(Report);
                joinKunden.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Kunden).CreateAlias("k");
                Report.TableJoins.Add(joinKunden);

                TableJoin joinAnschrift = new TableJoin(Report);
                joinAnschrift.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Anschrift).CreateAlias("a");
                joinAnschrift.JoinType = JoinType.LeftJoin;
                joinAnschrift.JoinTabelle = joinKunden;
                // The customer's own address, bound on Kunden.AnschriftID.
                joinAnschrift.JoinColumn = joinKunden.GetBoundBenutzerlistenFeld(Schema.Tables.Kunden.AnschriftID);
                Report.TableJoins.Add(joinAnschrift);

                TableJoin joinAnsprechpartner = new TableJoin(Report);
                joinAnsprechpartner.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Ansprechpartner).CreateAlias("ap");
                joinAnsprechpartner.JoinType = JoinType.LeftJoin;
                joinAnsprechpartner.JoinTabelle = joinKunden;
                // Contacts are bound on Ansprechpartner.KundenID, so a customer with several
                // contacts appears once per contact. apkz below can multiply each contact row
                // again.
                joinAnsprechpartner.JoinColumn = joinAnsprechpartner.GetBoundBenutzerlistenFeld(Schema.Tables.Ansprechpartner.KundenID);
                Report.TableJoins.Add(joinAnsprechpartner);

                TableJoin joinAnschriftAnsprechpartner = new TableJoin(Report);
                // Anschrift appears twice in this tree: a for the customer and aa for the contact
                // through Ansprechpartner.AnschriftID.
                joinAnschriftAnsprechpartner.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Anschrift).CreateAlias("aa");
                joinAnschriftAnsprechpartner.JoinType = JoinType.LeftJoin;
                joinAnschriftAnsprechpartner.JoinTabelle = joinAnsprechpartner;
                joinAnschriftAnsprechpartner.JoinColumn = joinAnsprechpartner.GetBoundBenutzerlistenFeld(Schema.Tables.Ansprechpartner.AnschriftID);
                Report.TableJoins.Add(joinAnschriftAnsprechpartner);

                TableJoin joinKundenKategorieZuordnung = new TableJoin(Report);
                joinKundenKategorieZuordnung.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Kundenkategorienzuordnung).CreateAlias("agz");
                joinKundenKategorieZuordnung.JoinType = JoinType.LeftJoin;
                joinKundenKategorieZuordnung.JoinTabelle = joinKunden;
                // Customer categories are bound on the mapping table's own KundenID, giving one
                // row per assigned category.
                joinKundenKategorieZuordnung.JoinColumn = joinKundenKategorieZuordnung.GetBoundBenutzerlistenFeld(Schema.Tables.Kundenkategorienzuordnung.KundenID);
                Report.TableJoins.Add(joinKundenKategorieZuordnung);


                TableJoin joinKategorie = new TableJoin(Report);
                joinKategorie.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Kategorien).CreateAlias("kat");
                joinKategorie.JoinType = JoinType.LeftJoin;
                joinKategorie.JoinTabelle = joinKundenKategorieZuordnung;
                joinKategorie.JoinColumn = joinKundenKategorieZuordnung.GetBoundBenutzerlistenFeld(Schema.Tables.Kundenkategorienzuordnung.KategorienID);
                Report.TableJoins.Add(joinKategorie);


                TableJoin joinApKundenKategorieZuordnung = new TableJoin(Report);
                // Contacts get their own category mapping bound on AnspID, separate from the
                // customer mapping agz.
                joinApKundenKategorieZuordnung.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Ansprechpartnerkategorienzuordnung).CreateAlias("apkz");
                joinApKundenKategorieZuordnung.JoinType = JoinType.LeftJoin;
                joinApKundenKategorieZuordnung.JoinTabelle = joinAnsprechpartner;
                joinApKundenKategorieZuordnung.JoinColumn = joinApKundenKategorieZuordnung.GetBoundBenutzerlistenFeld(Schema.Tables.Ansprechpartnerkategorienzuordnung.AnspID);
                Report.TableJoins.Add(joinApKundenKategorieZuordnung);

                TableJoin joinApKategorie = new TableJoin(Report);
                // Kategorien is joined a second time as akat so contact categories do not collide
                // with the customer categories under kat.
                joinApKategorie.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Kategorien).CreateAlias("akat");
                joinApKategorie.JoinType = JoinType.LeftJoin;
                joinApKategorie.JoinTabelle = joinApKundenKategorieZuordnung;
                joinApKategorie.JoinColumn = joinApKundenKategorieZuordnung.GetBoundBenutzerlistenFeld(Schema.Tables.Ansprechpartnerkategorienzuordnung.KategorienID);
                Report.TableJoins.Add(joinApKategorie);








                TableJoin joinAnrede = new TableJoin(Report);
                // Salutation and title both hang off the contact through keys held on
                // Ansprechpartner, so they stay empty for customers without contacts.
                joinAnrede.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Anrede).CreateAlias("aanr");
                joinAnrede.JoinType = JoinType.LeftJoin;
                joinAnrede.JoinTabelle = joinAnsprechpartner;
                joinAnrede.JoinColumn = joinAnsprechpartner.GetBoundBenutzerlistenFeld(Schema.Tables.Ansprechpartner.AnredeID);
                Report.TableJoins.Add(joinAnrede);

                TableJoin joinTitel = new TableJoin(Report);
                joinTitel.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Titel).CreateAlias("atit");
                joinTitel.JoinType = JoinType.LeftJoin;
                joinTitel.JoinTabelle = joinAnsprechpartner;
                joinTitel.JoinColumn = joinAnsprechpartner.GetBoundBenutzerlistenFeld(Schema.Tables.Ansprechpartner.TitelID);
                Report.TableJoins.Add(joinTitel);

                TableJoin joinLand = new TableJoin(Report);
                // The country follows the customer address a, not the contact address aa.
                joinLand.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Land).CreateAlias("l");
                joinLand.JoinType = JoinType.LeftJoin;
                joinLand.JoinTabelle = joinAnschrift;
                joinLand.JoinColumn = joinAnschrift.GetBoundBenutzerlistenFeld(Schema.Tables.Anschrift.LandID);
                Report.TableJoins.Add(joinLand);
            }

            else if (Report.Modul == Modul.Einkaufsbelege || Report.Modul == Modul.Verkaufsbelege || Report.Modul == Modul.GDPdUBelege)
            {
                // All three document modules use Einkaufbeleg as root b and the same joins. They
                // differ only in the two Vertreter joins added at the end for modules other than
                // Einkaufsbelege.
                TableJoin joinBeleg = new TableJoin(Report);
                joinBeleg.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Einkaufbeleg).CreateAlias("b");

                Report.TableJoins.Add(joinBeleg);


                TableJoin joinKunden = new TableJoin(Report);
                joinKunden.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Kunden).CreateAlias("k");
                // k, a, bap and u are inner joins. A document lacking a matching partner, address,
                // at least one position or editor is left out, and each position yields its own
                // row.
                joinKunden.JoinType = JoinType.InnerJoin;
                joinKunden.JoinTabelle = joinBeleg;
                joinKunden.JoinColumn = joinBeleg.GetBoundBenutzerlistenFeld(Schema.Tables.Einkaufbeleg.GeschaeftspartnerID);
                Report.TableJoins.Add(joinKunden);

                TableJoin joinAnschrift = new TableJoin(Report);
                joinAnschrift.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Anschrift).CreateAlias("a");
                joinAnschrift.JoinType = JoinType.InnerJoin;
                joinAnschrift.JoinTabelle = joinBeleg;
                // The document carries its own AnschriftID, so the address comes from b directly
                // and not from k.
                joinAnschrift.JoinColumn = joinBeleg.GetBoundBenutzerlistenFeld(Schema.Tables.Einkaufbeleg.AnschriftID);
                Report.TableJoins.Add(joinAnschrift);

                TableJoin joinBelegPositionen = new TableJoin(Report);
                joinBelegPositionen.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Bestellungartikelpositionen).CreateAlias("bap");
                joinBelegPositionen.JoinType = JoinType.InnerJoin;
                joinBelegPositionen.JoinTabelle = joinBeleg;
                // Positions are bound on their own BestellungID, giving one row per position under
                // each document.
                joinBelegPositionen.JoinColumn = joinBelegPositionen.GetBoundBenutzerlistenFeld(Schema.Tables.Bestellungartikelpositionen.BestellungID);
                Report.TableJoins.Add(joinBelegPositionen);

                TableJoin joinEinkaufArtikelPosition = new TableJoin(Report);
                joinEinkaufArtikelPosition.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Einkaufartikelpositionen).CreateAlias("eap");
                joinEinkaufArtikelPosition.JoinType = JoinType.LeftJoin;
                joinEinkaufArtikelPosition.JoinTabelle = joinBelegPositionen;
                // Left join bound on Einkaufartikelpositionen.BestellungArtikelPositionenID;
                // positions with no such row keep empty eap fields.
                joinEinkaufArtikelPosition.JoinColumn = joinEinkaufArtikelPosition.GetBoundBenutzerlistenFeld(Schema.Tables.Einkaufartikelpositionen.BestellungArtikelPositionenID);
                Report.TableJoins.Add(joinEinkaufArtikelPosition);


                TableJoin joinAngebotablehnungsgrund = new TableJoin(Report);
                joinAngebotablehnungsgrund.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Angebotablehnungsgrund).CreateAlias("aag");
                joinAngebotablehnungsgrund.JoinType = JoinType.LeftJoin;
                joinAngebotablehnungsgrund.JoinTabelle = joinBeleg;
                // Left join, so documents without a rejection reason stay in with empty aag
                // fields.
                joinAngebotablehnungsgrund.JoinColumn = joinBeleg.GetBoundBenutzerlistenFeld(Schema.Tables.Einkaufbeleg.AngebotAblehnungsgrundID);
                Report.TableJoins.Add(joinAngebotablehnungsgrund);

                TableJoin joinUser = new TableJoin(Report);
                joinUser.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.User).CreateAlias("u");
                joinUser.JoinType = JoinType.InnerJoin;
                joinUser.JoinTabelle = joinBeleg;
                // The editor is joined by Einkaufbeleg.BearbeiterID as an inner join, so bereiche
                // and a2 below can only appear for documents with a matching User row.
                joinUser.JoinColumn = joinBeleg.GetBoundBenutzerlistenFeld(Schema.Tables.Einkaufbeleg.BearbeiterID);
                Report.TableJoins.Add(joinUser);

                TableJoin joinBereiche = new TableJoin(Report);
                joinBereiche.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Bereiche).CreateAlias("ber");
                joinBereiche.JoinType = JoinType.LeftJoin;
                joinBereiche.JoinTabelle = joinUser;
                joinBereiche.JoinColumn = joinUser.GetBoundBenutzerlistenFeld(Schema.Tables.User.BereicheID);
                Report.TableJoins.Add(joinBereiche);

                TableJoin joinBereichAnschrift = new TableJoin(Report);
                // A third alias of Anschrift in this branch: a2 holds the address of the editor's
                // Bereiche row, reached through u and ber.
                joinBereichAnschrift.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Anschrift).CreateAlias("a2");
                joinBereichAnschrift.JoinType = JoinType.LeftJoin;
                joinBereichAnschrift.JoinTabelle = joinBereiche;
                joinBereichAnschrift.JoinColumn = joinBereiche.GetBoundBenutzerlistenFeld(Schema.Tables.Bereiche.AnschriftID);
                Report.TableJoins.Add(joinBereichAnschrift);

                // True for Verkaufsbelege and GDPdUBelege; Einkaufsbelege reports get no Vertreter
                // joins.
                if (Report.Modul != Modul.Einkaufsbelege)
                {
                    // Vertreter is joined twice from the position, as v1 via VertreterID1 and v2
                    // via VertreterID2. Both are left joins, so positions without representatives
                    // remain.
                    TableJoin joinVertreter1 = new TableJoin(Report);
                    joinVertreter1.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Vertreter).CreateAlias("v1");
                    joinVertreter1.JoinType = JoinType.LeftJoin;
                    joinVertreter1.JoinTabelle = joinBelegPositionen;
                    joinVertreter1.JoinColumn = joinBelegPositionen.GetBoundBenutzerlistenFeld(Schema.Tables.Bestellungartikelpositionen.VertreterID1);
                    Report.TableJoins.Add(joinVertreter1);

                    TableJoin joinVertreter2 = new TableJoin(Report);
                    joinVertreter2.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Vertreter).CreateAlias("v2");
                    joinVertreter2.JoinType = JoinType.LeftJoin;
                    joinVertreter2.JoinTabelle = joinBelegPositionen;
                    joinVertreter2.JoinColumn = joinBelegPositionen.GetBoundBenutzerlistenFeld(Schema.Tables.Bestellungartikelpositionen.VertreterID2);
                    Report.TableJoins.Add(joinVertreter2);
                }
            }

            else if (Report.Modul == Modul.Buchungen || Report.Modul == Modul.GDPdUBuchungen)
            {
                // Booking reports are rooted at Buchungsvorgang (bv). The inner join to Buchung
                // drops any bv row whose BuchungID finds no Buchung, while period and tax key are
                // optional left joins.
                TableJoin joinBuchungsvorgang = new TableJoin(Report);
                joinBuchungsvorgang.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Buchungsvorgang).CreateAlias("bv");

                Report.TableJoins.Add(joinBuchungsvorgang);

                TableJoin joinBuchung = new TableJoin(Report);
                joinBuchung.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Buchung).CreateAlias("b");
                joinBuchung.JoinType = JoinType.InnerJoin;
                joinBuchung.JoinTabelle = joinBuchungsvorgang;
                joinBuchung.JoinColumn = joinBuchungsvorgang.GetBoundBenutzerlistenFeld(Schema.Tables.Buchungsvorgang.BuchungID);

                Report.TableJoins.Add(joinBuchung);

                TableJoin joinBuchungsperiode = new TableJoin(Report);
                joinBuchungsperiode.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Buchungsperiode).CreateAlias("bp");
                joinBuchungsperiode.JoinType = JoinType.LeftJoin;
                joinBuchungsperiode.JoinTabelle = joinBuchung;
                // The period hangs off Buchung, not off bv, through Buchung.PeriodeID.
                joinBuchungsperiode.JoinColumn = joinBuchung.GetBoundBenutzerlistenFeld(Schema.Tables.Buchung.PeriodeID);

                Report.TableJoins.Add(joinBuchungsperiode);

                TableJoin joinSteuerschlüssel = new TableJoin(Report);
                joinSteuerschlüssel.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Steuerschluessel).CreateAlias("stschl");
                joinSteuerschlüssel.JoinType = JoinType.LeftJoin;
                joinSteuerschlüssel.JoinTabelle = joinBuchungsvorgang;
                // The tax key here comes from Buchungsvorgang.SteuerschluesselID, not from a
                // Basisartikel as in the article branch.
                joinSteuerschlüssel.JoinColumn = joinBuchungsvorgang.GetBoundBenutzerlistenFeld(Schema.Tables.Buchungsvorgang.SteuerschluesselID);

                Report.TableJoins.Add(joinSteuerschlüssel);
            }

            else if (Report.Modul == Modul.Produktion)
            {
                // Production tree: every join below the root var is an inner join. Only variants
                // with a Basisartikel and at least one Techposmatzuordnung row leading to a
                // Techposition and a Technologie appear, once per mapping row.
                TableJoin joinVariante = new TableJoin(Report);
                joinVariante.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Varianten).CreateAlias("var");
                Report.TableJoins.Add(joinVariante);

                TableJoin joinBasisartikel = new TableJoin(Report);
                joinBasisartikel.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Basisartikel).CreateAlias("ba");
                joinBasisartikel.JoinType = JoinType.InnerJoin;
                joinBasisartikel.JoinTabelle = joinVariante;
                joinBasisartikel.JoinColumn = joinVariante.GetBoundBenutzerlistenFeld(Schema.Tables.Varianten.BasisArtikelID);
                Report.TableJoins.Add(joinBasisartikel);


                TableJoin joinTechposMatZuordnung = new TableJoin(Report);
                joinTechposMatZuordnung.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Techposmatzuordnung).CreateAlias("tpmz");
                joinTechposMatZuordnung.JoinType = JoinType.InnerJoin;
                joinTechposMatZuordnung.JoinTabelle = joinVariante;
                // Bound on the mapping table's own VariantenID; a variant used in several
                // technology positions repeats once per mapping.
                joinTechposMatZuordnung.JoinColumn = joinTechposMatZuordnung.GetBoundBenutzerlistenFeld(Schema.Tables.Techposmatzuordnung.VariantenID);
                Report.TableJoins.Add(joinTechposMatZuordnung);


                TableJoin joinTechpos = new TableJoin(Report);
                joinTechpos.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Techposition).CreateAlias("tp");
                joinTechpos.JoinType = JoinType.InnerJoin;
                joinTechpos.JoinTabelle = joinTechposMatZuordnung;
                joinTechpos.JoinColumn = joinTechposMatZuordnung.GetBoundBenutzerlistenFeld(Schema.Tables.Techposmatzuordnung.TechPosID);
                Report.TableJoins.Add(joinTechpos);

                TableJoin joinTechno = new TableJoin(Report);
                joinTechno.Tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(Schema.Tables.Technologie).CreateAlias("t");
                joinTechno.JoinType = JoinType.InnerJoin;
                joinTechno.JoinTabelle = joinTechpos;
                // The technology is reached through Techposition.TechnologieID held by the parent
                // tp.
                joinTechno.JoinColumn = joinTechpos.GetBoundBenutzerlistenFeld(Schema.Tables.Techposition.TechnologieID);
                Report.TableJoins.Add(joinTechno);
            }

            // Runs after all branches, even when none matched.
            if (save)
            {
                // The loop saves every join in Report.TableJoins, including any present before
                // this call. For the joins added here, list order puts each parent before its
                // children.
                foreach (TableJoin join in Report.TableJoins)
                {
                    join.Save();
                }
            }
        }
    }
}
