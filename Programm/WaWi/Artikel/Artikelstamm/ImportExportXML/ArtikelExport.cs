/*
 * Builds an in-memory DataSet holding the current client, its address and a set of articles, then
 * writes it to an XML file with its schema. The constructor does all the work. It drains the given
 * sorted list from the highest key downward. For each article it adds base data, the default
 * variant and prices, and, as the flags choose, tiered prices, short and long texts and images,
 * through the matching XML helper classes. Two local lookup tables are shared across all articles:
 * one makes sure each unit is added only once, the other means each language name is queried only
 * once. SpeichereXML writes the finished DataSet to a file.
 */
using System.Collections.Generic;
using System.Data;

namespace WaWi.Artikel.Artikelstamm.ImportExportXML
{
    public class ArtikelExport
    {
        /// <summary>
        /// Filled completely in the constructor and only read by SpeichereXML.
        /// </summary>
        private DataSet ds;
        /// <summary>
        /// This constructor empties the caller's ArtikelListe, so pass a copy if the list is still
        /// needed afterwards. Fakturahinweis, Kurztext and Langtext are also passed on to
        /// AddBasisArtikel. An empty list yields a DataSet with only the client and address data.
        /// </summary>
        public ArtikelExport(SortedList<int, Artikel.Artikelstamm.Basisartikel> ArtikelListe, bool Fakturahinweis, bool Kurztext, bool Langtext, bool Bilder, bool Ekp, bool Vkp, bool VkpStaffeln, bool Aktionspreis)
        {
            this.ds = new System.Data.DataSet();
            // The client and address rows are added once, before any article.
            WindowsControlLibrary.Mandanten.MandantXML.AddMandant(ds, WindowsControlLibrary.Mandanten.Mandant.Current, "", FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter().SKR.ID);
            WindowsControlLibrary.AnschriftControls.AnschriftXML.AddAnschrift(ds, WindowsControlLibrary.Mandanten.Mandant.Current.Anschrift);

            // Maps SprachID to language name across all articles, so each language is looked up in
            // the database only the first time it appears.
            SortedList<int, string> sprachen = new SortedList<int, string>();
            // Records the IDs of units already added (the value just repeats the key), so a unit
            // shared by several articles or fields becomes one row.
            SortedList<int, int> einheiten = new SortedList<int, int>();

            while (ArtikelListe.Count > 0)
            {
                // Takes the entry with the largest key, so keys 3, 7 and 12 are processed in the
                // order 12, 7, 3, matching the removal from the end of the list.
                Artikel.Artikelstamm.Basisartikel Artikel = ArtikelListe[ArtikelListe.Keys[ArtikelListe.Count - 1]];
                BasisArtikelXML.AddBasisArtikel(this.ds, Artikel, Fakturahinweis, Kurztext, Langtext);
                ArtikelXML.AddArtikel(this.ds, Artikel.DefaultVariante);
                ArtikelPreiseXML.AddArtikelPreise(this.ds, Artikel.DefaultVariante, Ekp, Vkp, Aktionspreis);

                if (VkpStaffeln)
                {
                    // Tiered prices belong to the default variant. Each tier's delivery-time unit
                    // is deduplicated against the same einheiten table as the other units.
                    Artikel.Rabatte.RabattCollection sp = WaWi.Artikel.Rabatte.RabattCollection.VerkaufArtikelStaffelpreise(Artikel.DefaultVariante);
                    foreach (Artikel.Rabatte.Rabatt staffel in sp.Rabatte)
                    {
                        WaWi.Artikel.Rabatte.RabattXML.AddRabatt(this.ds, staffel);
                        // Tiers without a delivery time or without a current unit are skipped
                        // instead of throwing.
                        if (staffel.Lieferzeit != null &&
                            staffel.Lieferzeit.AktEinheit != null && 
                            !einheiten.ContainsKey(staffel.Lieferzeit.AktEinheit.ID))
                        {
                            einheiten.Add(staffel.Lieferzeit.AktEinheit.ID, staffel.Lieferzeit.AktEinheit.ID);
                            WindowsControlLibrary.SpecialControls.Einheiten.EinheitXML.AddEinheit(this.ds, staffel.Lieferzeit.AktEinheit);
                        }
                    }
                }

                // The same pattern repeats for the PPS unit, weight, length, width and height. If
                // length and width both use unit ID 5, only the length check adds it, and later
                // articles skip it too.
                if(Artikel.PPSEinheit != null&&
                    !einheiten.ContainsKey(Artikel.PPSEinheit.ID))
                {
                    einheiten.Add(Artikel.PPSEinheit.ID, Artikel.PPSEinheit.ID);
                    WindowsControlLibrary.SpecialControls.Einheiten.EinheitXML.AddEinheit(ds, Artikel.PPSEinheit);
                }

                if (Artikel.DefaultVariante.GewichtEinzel != null  &&
                    Artikel.DefaultVariante.GewichtEinzel.AktEinheit != null && 
                    !einheiten.ContainsKey(Artikel.DefaultVariante.GewichtEinzel.AktEinheit.ID))
                {
                    einheiten.Add(Artikel.DefaultVariante.GewichtEinzel.AktEinheit.ID, Artikel.DefaultVariante.GewichtEinzel.AktEinheit.ID);
                    WindowsControlLibrary.SpecialControls.Einheiten.EinheitXML.AddEinheit(this.ds, Artikel.DefaultVariante.GewichtEinzel.AktEinheit);
                }

                if (Artikel.DefaultVariante.Länge != null &&
                    Artikel.DefaultVariante.Länge.AktEinheit != null &&
                    !einheiten.ContainsKey(Artikel.DefaultVariante.Länge.AktEinheit.ID))
                {
                    einheiten.Add(Artikel.DefaultVariante.Länge.AktEinheit.ID, Artikel.DefaultVariante.Länge.AktEinheit.ID);
                    WindowsControlLibrary.SpecialControls.Einheiten.EinheitXML.AddEinheit(this.ds, Artikel.DefaultVariante.Länge.AktEinheit);
                }

                if (Artikel.DefaultVariante.Breite != null &&
                    Artikel.DefaultVariante.Breite.AktEinheit != null &&
                    !einheiten.ContainsKey(Artikel.DefaultVariante.Breite.AktEinheit.ID))
                {
                    einheiten.Add(Artikel.DefaultVariante.Breite.AktEinheit.ID, Artikel.DefaultVariante.Breite.AktEinheit.ID);
                    WindowsControlLibrary.SpecialControls.Einheiten.EinheitXML.AddEinheit(this.ds, Artikel.DefaultVariante.Breite.AktEinheit);
                }

                if (Artikel.DefaultVariante.Höhe != null &&
                    Artikel.DefaultVariante.Höhe.AktEinheit != null &&
                    !einheiten.ContainsKey(Artikel.DefaultVariante.Höhe.AktEinheit.ID))
                {
                    einheiten.Add(Artikel.DefaultVariante.Höhe.AktEinheit.ID, Artikel.DefaultVariante.Höhe.AktEinheit.ID);
                    WindowsControlLibrary.SpecialControls.Einheiten.EinheitXML.AddEinheit(this.ds, Artikel.DefaultVariante.Höhe.AktEinheit);
                }



                if (Kurztext)
                {

                    if(Artikel.KurzBeschreibung != null)
                    {
                        foreach (WindowsControlLibrary.SpecialControls.SprachText text in Artikel.KurzBeschreibung.Texte)
                        {
                            string Sprache;
                            // On first sight of a SprachID the name is fetched and cached; later
                            // short or long texts in that language reuse the cached name.
                            if (!sprachen.ContainsKey(text.SprachID))
                            {
                                Sprache = DatabaseLibrary.DbConnection.Current.gettext("SELECT aSprache FROM sprache WHERE glSprachID=" + text.SprachID.ToString());
                                sprachen.Add(text.SprachID, Sprache);
                            }
                            else
                            {
                                Sprache = sprachen[text.SprachID];
                            }
                            // Each text is stored as its RTF together with its TexteID and the
                            // resolved language name.
                            WindowsControlLibrary.SpecialControls.SprachTextXML.AddSprachtext(this.ds, text.Rtf, text.TexteID, Sprache);
                        }
                    }
                }
                if (Langtext)
                {
                    if(Artikel.LangBeschreibung != null)
                    {
                        foreach (WindowsControlLibrary.SpecialControls.SprachText text in Artikel.LangBeschreibung.Texte)
                        {
                            string Sprache;
                            if (!sprachen.ContainsKey(text.SprachID))
                            {
                                Sprache = DatabaseLibrary.DbConnection.Current.gettext("SELECT aSprache FROM sprache WHERE glSprachID=" + text.SprachID.ToString());
                                sprachen.Add(text.SprachID, Sprache);
                            }
                            else
                            {
                                Sprache = sprachen[text.SprachID];
                            }
                            WindowsControlLibrary.SpecialControls.SprachTextXML.AddSprachtext(this.ds, text.Rtf, text.TexteID, Sprache);
                        }
                    }
                }
                if (Bilder)
                {
                    BasisartikelImageXML.AddBasisartikelImage(this.ds, Artikel);
                }

                // Removes the article just processed, and the loop ends once the list is empty. If
                // a helper throws, the articles already processed stay removed from the caller's
                // list.
                ArtikelListe.RemoveAt(ArtikelListe.Count - 1);
            }
        }

        public void SpeichereXML(string FileName)
        {
            // WriteSchema embeds the DataSet schema in the file, so the table structure can be
            // restored when the file is read back.
            this.ds.WriteXml(FileName, System.Data.XmlWriteMode.WriteSchema);
        }



    }
}
