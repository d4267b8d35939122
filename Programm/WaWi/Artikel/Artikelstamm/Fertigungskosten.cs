/*
 * Holds one row of the fertigungskosten table for a variant: a quantity threshold MengeAb, a
 * factor and per-piece costs for Herstellung, Material, Lohn, Maschine and Fremdleistung, plus an
 * optional KalkulationsID. Load reads all rows of a variant through the private reader
 * constructor, and Save writes a list back, first deleting stored rows according to
 * EnumSpeichertyp. Selbstkostenpreis builds on the factored Herstellung cost and the
 * GemeinkostenZuschlag percentage from LagerEinrichtung.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using DatabaseLibrary;

namespace WaWi.Artikel.Artikelstamm
{
    /// <summary>
    /// Repräsentiert einen Eintrag in die Fertigungskostentabelle
    /// </summary>
    public class Fertigungskosten
    {

        /// <summary>
        /// Per-piece cost fields; only kostenHerstellungStück feeds Selbstkostenpreis, the others
        /// are stored and saved as they are.
        /// </summary>
        private decimal
            mengeAb,
            faktor,
            kostenHerstellungStück,
            kostenMaterialStück,
            kostenLohnStück,
            kostenMaschineStück,
            kostenFremdLeistungStück;

        private int
            kalkulationID,
            variantenID;


        /// <summary>
        /// DateTime.MinValue stays in place when the row carries no transfer date.
        /// </summary>
        private DateTime
            überführt = DateTime.MinValue;

        private string
            kalkBezeichnung = "";

        /// <summary>
        /// Builds an entry from the current reader row; dateUeberfuehrt, aBezeichnung and
        /// KalkulationsID keep their defaults when null, and aBezeichnung comes from the LEFT JOIN
        /// in Load, so it is null when no kalkulation row matches.
        /// </summary>
        private Fertigungskosten(IDataReaderEx RD)
        {
            MengeAb = RD.GetDecimal("fpMengeAb");
            KostenFremdLeistungStück = RD.GetDecimal("fpKostenFLSt");
            KostenHerstellungStück = RD.GetDecimal("fpKostenHerstellungSt");
            KostenMaschineStück = RD.GetDecimal("fpKostenMaschineSt");
            KostenMaterialStück = RD.GetDecimal("fpKostenMaterialSt");
            KostenLohnStück = RD.GetDecimal("fpKostenLohnSt");
            // fpFaktor is read with the null-safe getter, unlike the cost columns above.
            faktor = RD.GetNullsafeDecimal("fpFaktor");
            if (!RD.IsDBNull("dateUeberfuehrt"))
            {
                überführt = RD.GetDateTime("dateUeberfuehrt");
            }
            if (!RD.IsDBNull("aBezeichnung"))
            {
                kalkBezeichnung = RD.GetString("aBezeichnung");
            }
            if (!RD.IsDBNull("KalkulationsID"))
            {
                kalkulationID = RD.GetInt32("KalkulationsID");
            }
        }

        public Fertigungskosten(decimal Mengeab, decimal Faktor, decimal Hersteller,
            decimal Material, decimal Lohn, decimal Maschine, decimal Fremd, int VariantenID, int KalkID)
        {
            MengeAb = Mengeab;
            faktor = Faktor;
            KostenHerstellungStück = Hersteller;
            KostenMaterialStück = Material;
            KostenLohnStück = Lohn;
            KostenMaschineStück = Maschine;
            KostenFremdLeistungStück = Fremd;
            variantenID = VariantenID;
            kalkulationID = KalkID;
        }

        public DateTime Überführt
        {
            get { return überführt; }
            set { überführt = value; }
        }

        public decimal Faktor
        {
            get { return faktor; }
            set { faktor = value; }
        }

        public decimal MengeAb
        {
            get { return mengeAb; }
            set { mengeAb = value; }
        }

        public decimal Selbstkostenpreis
        {
            // Marks the factored Herstellung cost up by GemeinkostenZuschlag, which is read from
            // LagerEinrichtung on each access.
            get { return FMath.ProzentAufschlagen(KostenHerstellungStückMitFaktor, WaWi.Artikel.Lagerverwaltung.LagerEinrichtung.GetEinrichtung().GemeinkostenZuschlag); }
        }

        public decimal KostenFremdLeistungStück
        {
            get { return kostenFremdLeistungStück; }
            set { kostenFremdLeistungStück = value; }
        }

        public decimal KostenHerstellungStück
        {
            get { return kostenHerstellungStück; }
            set { kostenHerstellungStück = value; }
        }

        public decimal KostenHerstellungStückMitFaktor
        {
            // A factor of 0 counts as 1: 12.50 with factor 0 stays 12.50, with factor 2 it becomes
            // 25.
            get { return kostenHerstellungStück * (faktor == 0 ? 1 : faktor); }
        }

        public decimal KostenLohnStück
        {
            get { return kostenLohnStück; }
            set { kostenLohnStück = value; }
        }

        public decimal KostenMaschineStück
        {
            get { return kostenMaschineStück; }
            set { kostenMaschineStück = value; }
        }

        public decimal KostenMaterialStück
        {
            get { return kostenMaterialStück; }
            set { kostenMaterialStück = value; }
        }

        public string KalkBezeichnung
        {
            get { return kalkBezeichnung; }
        }

        public static bool CheckVorhanden(int VariantenID)
        {
            // Reads at most one VariantenID of the variant and reports whether the lookup returned
            // anything other than null.
            string SQL = "SELECT VariantenID FROM fertigungskosten WHERE VariantenID=" + VariantenID.ToString() + " LIMIT 1";
            return DbConnection.Current.getScalar(SQL) != null;
        }

        public static Fertigungskosten[] Load(int Variantenid)
        {
            List<Fertigungskosten> l = new List<Fertigungskosten>();
            // Sorted by threshold ascending and, for equal thresholds, newest transfer date first,
            // so callers get the graduated rows in order.
            string sql = "SELECT f.*,k.abezeichnung FROM fertigungskosten f LEFT JOIN kalkulation k ON k.kalkulationsid=f.kalkulationsid WHERE VariantenID= " +
                Variantenid.ToString() +
                " ORDER BY f.fpMengeAb ASC,f.dateUeberfuehrt DESC";
            using (IDataReaderEx RD = DbConnection.Current.getResultReaderEx(sql))
            {
                while (RD.Read())
                {
                    Fertigungskosten f = new Fertigungskosten(RD);
                    l.Add(f);
                }
            }
            return l.ToArray();
        }

        public static void Save(List<Fertigungskosten> Liste, int VariantenID, EnumSpeichertyp Speichertyp)
        {
            try
            {
                // AlteLöschen removes every stored row of the variant once before any insert, so
                // the list replaces all rows for it.
                if (Speichertyp == EnumSpeichertyp.AlteLöschen)
                    DbConnection.Current.nonquery("DELETE FROM fertigungskosten WHERE VariantenID=" + VariantenID.ToString());
                foreach (Fertigungskosten f in Liste)
                {
                    List<Parameter> lP = new List<Parameter>();
                    lP.Add(new Parameter("fpMengeAb", f.mengeAb));
                    lP.Add(new Parameter("fpFaktor", f.faktor));
                    lP.Add(new Parameter("VariantenID", f.variantenID));
                    lP.Add(new Parameter("fpKostenHerstellungSt", f.kostenHerstellungStück));
                    lP.Add(new Parameter("fpKostenMaterialSt", f.kostenMaterialStück));
                    lP.Add(new Parameter("fpKostenLohnSt", f.kostenLohnStück));
                    lP.Add(new Parameter("fpKostenMaschineSt", f.kostenMaschineStück));
                    lP.Add(new Parameter("fpKostenFLSt", f.kostenFremdLeistungStück));
                    lP.Add(new Parameter("dateUeberfuehrt", f.überführt));
                    // kalkulationsid is only written for a KalkulationsID above 0, so entries with
                    // 0 leave that column out of the insert.
                    if (f.kalkulationID > 0)
                    {
                        lP.Add(new Parameter("kalkulationsid", f.kalkulationID));
                    }
                    // Überschreiben deletes only the stored row with the same variant and MengeAb
                    // right before inserting its replacement, e.g. saving MengeAb 10 leaves the
                    // row for MengeAb 1 alone; any other save type inserts without deleting.
                    if (Speichertyp == EnumSpeichertyp.Überschreiben)
                        DbConnection.Current.nonquery("DELETE FROM fertigungskosten WHERE VariantenID=" +
                          VariantenID.ToString() +
                              " AND fpMengeAb=" + DbTools.ValueToDBValue(f.mengeAb));

                    DbConnection.Current.InsertValues_ID("fertigungskosten", lP.ToArray());
                }
            }
            catch (Exception e)
            {
                // On any error the connection rollback is called and the exception is thrown again
                // to the caller.
                DbConnection.Current.Rollback_OBSOLETE();
                throw e;
            }
        }
    }
}
