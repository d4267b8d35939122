/*
 * Builds a table of mailing addresses for a marketing campaign and shows it in a print preview.
 * The caller's query supplies customer IDs. For each customer, every contact person with a
 * category equal to or below the given Kategorie adds one row. A customer with no matching contact
 * adds one row built from its own data instead. All rows go into one in-memory DataSet, which is
 * handed to a modal PreviewForm once the loop has finished.
 */
using System;
using System.Collections;
using System.Data;
using FormularModul;
using static FormularModul.Formularmasken;
using WindowsControlLibrary.KategorienControls;

namespace WaWi.Geschäftspartner.MarketingModul
{
    public class Addressdruck
    {
        /// <summary>
        /// Druck Kunden Adressen
        /// </summary>
        public static void Drucken(string SQL, Kategorie Kategorie)
        {
            // The dataset and its only table are both named aktionsadressaten, and the whole
            // dataset is passed to the preview form, so renaming the table or a column changes
            // what that form receives.
            DataSet ds = new DataSet("aktionsadressaten");
            DataTable dt = new DataTable("aktionsadressaten");
            DataColumn dc_kundennummer = dt.Columns.Add("kundennummer", typeof(long));
            DataColumn dc_kunde_1 = dt.Columns.Add("kunde1", typeof(string));
            DataColumn dc_kunde_2 = dt.Columns.Add("kunde2", typeof(string));
            DataColumn dc_kunde_3 = dt.Columns.Add("kunde3", typeof(string));
            DataColumn dc_name = dt.Columns.Add("name", typeof(string));
            DataColumn dc_plz = dt.Columns.Add("plz", typeof(string));
            DataColumn dc_ort = dt.Columns.Add("ort", typeof(string));
            DataColumn dc_telefon = dt.Columns.Add("telefon", typeof(string));
            DataColumn dc_email = dt.Columns.Add("email", typeof(string));
            DataColumn dc_anschrift = dt.Columns.Add("anschrift", typeof(string));
            ds.Tables.Add(dt);
            // The caller's query is wrapped as a derived table so that only its k_kundenID column
            // is read. The query must therefore return that column, and its values are cast to int
            // by the foreach.
            string s = "select k_kundenID from (" + SQL + ")as fubar";
            foreach (int i in DatabaseLibrary.DbConnection.Current.getSingleColumn_Raw(s))
            {
                // Each ID causes a full load of the business partner with its contact persons, so
                // the cost grows with the number of IDs the query returns.
                Geschäftspartner g = Geschäftspartner.GeschäftspartnerLaden(i);
                bool ap_gefunden = false;
                // ap_gefunden stays false only if none of this customer's contacts matched, which
                // decides whether the fallback row below is added.
                foreach (Ansprechpartner.Ansprechpartner ap in g.Ansprechpartner)
                {
                    // The break leaves only this category loop. A contact whose categories match
                    // several times still adds only one row, but several matching contacts of the
                    // same customer each add their own row.
                    foreach (Kategorie apk in ap.KategorienListe.Items)
                    {
                        // A contact matches when one of its categories is the requested Kategorie
                        // itself or lies beneath it.
                        if (apk.IstGleichOderUnterKategorieVon(Kategorie))
                        {
                            ap_gefunden = true;
                            DataRow dr = dt.NewRow();
                            dr[dc_kundennummer] = g.Nummer;
                            dr[dc_kunde_1] = ap.FirmBez1;
                            dr[dc_kunde_2] = ap.FirmBez2;
                            dr[dc_kunde_3] = ap.FirmBez3;
                            dr[dc_name] = ap.VollName;
                            dr[dc_telefon] = WindowsControlLibrary.Misc.Format.Telefonnummer(ap.Vorw, ap.Telefon);
                            dr[dc_email] = ap.EMail;
                            dr[dc_plz] = ap.Anschrift.Plz;
                            dr[dc_ort] = ap.Anschrift.Ort;
                            // The street is shown with the post-office box appended when one is
                            // set, for example Straße "Hauptstr. 1" with Postfach "12 34" gives
                            // "Hauptstr. 1, Postfach 12 34".
                            string anschrift = ap.Anschrift.Straße;
                            if (ap.Anschrift.Postfach != "")
                                anschrift += ", Postfach " + ap.Anschrift.Postfach;
                            dr[dc_anschrift] = anschrift;
                            dt.Rows.Add(dr);
                            break;
                        }
                    }
                }
                // Fallback: a customer with no matching contact still appears once, with the
                // company's own names, address, phone and e-mail.
                if (!ap_gefunden)
                {
                    DataRow dr = dt.NewRow();
                    dr[dc_kundennummer] = g.Nummer;
                    dr[dc_kunde_1] = g.FirmBez1;
                    dr[dc_kunde_2] = g.FirmBez2;
                    dr[dc_kunde_3] = g.FirmBez3;
                    // The person name stays empty because this row describes the company and not a
                    // contact person.
                    dr[dc_name] = "";
                    dr[dc_plz] = g.Anschrift.Plz;
                    dr[dc_ort] = g.Anschrift.Ort;
                    dr[dc_telefon] = WindowsControlLibrary.Misc.Format.Telefonnummer(g.TelefonVorw, g.Telefon);
                    dr[dc_email] = g.Email;
                    string anschrift = g.Anschrift.Straße;
                    if (g.Anschrift.Postfach != "")
                        anschrift += ", Postfach " + g.Anschrift.Postfach;
                    dr[dc_anschrift] = anschrift;
                    dt.Rows.Add(dr);
                }
            }
            ArrayList ArrayListQueryInfos = new ArrayList();
            try
            {
                // The dialog is modal and disposed when it closes. Its query-info list is empty,
                // so the form gets its data only from ds.
                using (PreviewForm PWForm = new PreviewForm(WindowsControlLibrary.Benutzerverwaltung.User.Current, ModulNummer.WaWi_Marketing, Maske.Aktionsadressen, SubMaske.Aktionsadressaten, 0, ArrayListQueryInfos, null, -1, ds,0, false, true))
                {
                    PWForm.ShowDialog();
                }
            }
            catch (Exception e)
            {
                Daten.VerweisManager.SendException(e);
            }
        }
    }
}
