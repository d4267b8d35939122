/*
 * Gives each base article its own short and long description text wherever one text ID is
 * referenced by more than one article. Duplikator finds the articles that share a short text and
 * asks for confirmation based on that count. It then copies the text for each listed article and
 * points the article to the copy, and repeats the same steps for long texts.
 */
using DatabaseLibrary;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls;

namespace WaWi.Belege
{
    /// <summary>
    /// Hilfsklasse zum Korrigieren von Artikeltexten, die mehreren Basisartikeln zugeordnet sind.
    /// </summary>
    public static class ArtikelTextKorrektur
    {
        /// <summary>
        /// Dupliziert Kurz- und Langbeschreibungen, die mehreren Basisartikeln zugeordnet sind, und weist jedem Artikel einen eigenen Text zu.
        /// </summary>
        public static void Duplikator()
        {
            DbConnection db = DbConnection.Current;
            // The self-join lists every article whose kurzBeschrID also appears on another
            // article, e.g. articles 5 and 9 sharing text 40 give two rows. Article 1 is left out
            // of the result but still counts as a join partner.
            ZephirDataTable zdt = new ZephirDataTable(db, "SELECT DISTINCT b.basisartikelid,b.kurzBeschrID\n FROM basisartikel b\n JOIN basisartikel b2 ON b.kurzBeschrID=b2.kurzBeschrID AND b.BasisArtikelID<>b2.BasisArtikelID\n WHERE b.BasisArtikelID<>1");
            if (zdt.RowCount == 0)
            {
                // With no shared short texts, the long texts are checked as well, and the method
                // ends here only if neither is shared. Otherwise it goes on without asking for
                // confirmation.
                if (new ZephirDataTable(db, "SELECT DISTINCT b.basisartikelid,b.langBeschrID\n FROM basisartikel b\n JOIN basisartikel b2 ON b.langBeschrID=b2.langBeschrID AND b.BasisArtikelID<>b2.BasisArtikelID\n WHERE b.BasisArtikelID<>1").RowCount == 0)
                {
                    Daten.VerweisManager.SendMessage(Sprachtools.Translate("Es wurden keine mehrfachen Textzuordnungen gefunden,\r\nes ist somit keine Korrektur notwendig."), Sprachtools.S_Hinweis);
                    return;
                }
            }
            else if (zdt.RowCount == 1)
            {
                // The prompt counts short-text rows only.
                if (Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es wurde 1 mehrfache Textzuordnungen gefunden.\r\nMöchten sie diese korrigieren?"), Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;
            }
            else
            {
                if (Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es wurden {0} mehrfache Textzuordnungen gefunden.\r\nMöchten sie diese korrigieren?", zdt.RowCount), Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;
            }
            int tmp;
            if (zdt.RowCount > 0)
            {
                zdt.First();
                while (!zdt.EOF)
                {
                    // Each listed article, including every member of a sharing group, receives a
                    // fresh copy, so after the loop none of them points to the same short text.
                    tmp = MehrsprachenText.Duplicate(db, zdt.GetInt32(1));
                    db.nonquery("UPDATE basisartikel SET kurzBeschrID=" + tmp.ToString() + " WHERE BasisartikelID=" + zdt.GetInt32(0).ToString());
                    zdt.Next();
                }
            }
            // Long texts are queried only after the short-text updates. Those updates change
            // kurzBeschrID, not langBeschrID.
            zdt = new ZephirDataTable(db, "SELECT DISTINCT b.basisartikelid,b.langBeschrID\n FROM basisartikel b\n JOIN basisartikel b2 ON b.langBeschrID=b2.langBeschrID AND b.BasisArtikelID<>b2.BasisArtikelID\n WHERE b.BasisArtikelID<>1");
            if (zdt.RowCount > 0)
            {
                zdt.First();
                while (!zdt.EOF)
                {
                    tmp = MehrsprachenText.Duplicate(db, zdt.GetInt32(1));
                    db.nonquery("UPDATE basisartikel SET langBeschrID=" + tmp.ToString() + " WHERE BasisartikelID=" + zdt.GetInt32(0).ToString());
                    zdt.Next();
                }
            }
            Daten.VerweisManager.SendMessage(Sprachtools.Translate("Die Belegkorrektur wurde abgeschlossen."), Sprachtools.S_Hinweis);
        }
    }
}
