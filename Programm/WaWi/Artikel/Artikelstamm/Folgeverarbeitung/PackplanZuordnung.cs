/*
 * Assigns a variant to a pack plan with a quantity, stored in vdapackplanzuordnung, keyed by the
 * variant and pack plan IDs rather than the base id. Load joins varianten to fill the article
 * number and description fields, and the pack plan object itself is built lazily from PackplanID.
 * Save replaces the row by deleting and then inserting it.
 */
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Pakete;

namespace WaWi.Artikel.Artikelstamm.Folgeverarbeitung
{
    public class PackplanZuordnung : FolgeverarbeitungsObjekt
    {
        private Packplan packplan;
        public int PackplanID, VariantenID;
        private decimal menge = decimal.One;

        public string ArtikelBezeichnung = "", ArtikelNummer = "";

        /// <summary>
        /// Used by Load only; the parent stays null unless Load(Variante) sets it afterwards, so
        /// Artikel is null for objects from the other Load overloads.
        /// </summary>
        private PackplanZuordnung()
			: base(null, FolgeverarbeitungsTyp.Packplan, 0) //nur für load(where)
		{
        }
        #region copy constructor
        public PackplanZuordnung(PackplanZuordnung PZ)
            : base(PZ)
        {
            this.VariantenID = PZ.VariantenID;
            this.PackplanID = PZ.PackplanID;
            this.ArtikelNummer = PZ.ArtikelNummer;
            this.ArtikelBezeichnung = PZ.ArtikelBezeichnung;
            this.menge = PZ.Menge;
            this.packplan = PZ.packplan;
        }
        #endregion
        public PackplanZuordnung(Variante Artikel)
			: base(Artikel, FolgeverarbeitungsTyp.Packplan , 0)
		{
            this.VariantenID = Artikel.ID;
            this.ArtikelNummer = Artikel.Artikelnummer;
            this.ArtikelBezeichnung = Artikel.Bezeichnung;
        }

        public Variante Artikel { get { return parentArtikel; } }
        public Packplan Packplan
        {
            get
            {
                // Rebuilds the plan when an ID is set but nothing is cached, or when the public
                // PackplanID was changed so that it no longer matches the cached plan; with ID 0
                // and nothing cached the getter returns null.
                if ((this.packplan == null && this.PackplanID > 0) || (this.packplan != null && this.packplan.ID != this.PackplanID))
                {
                    this.packplan = new Packplan(this.PackplanID);
                }
                return this.packplan;
            }
            set
            {
                this.packplan = value;
                this.PackplanID = this.packplan == null ? 0 : this.packplan.ID;
            }
        }

        /// <summary>
        /// Multiplies Menge by the quantity of every position that is not a packing aid. For
        /// example, Menge 2 with positions 10 and 5 plus one packing aid gives 100. Packplan must
        /// resolve to a plan here.
        /// </summary>
        public decimal Gesamtmenge
        {
            get
            {
                decimal ret = Menge;
                foreach (PackplanPosition pp in Packplan.Positionen)
                {
                    if (!pp.IstPackhilfsmittel)
                        ret *= pp.Menge;
                }

                return ret;
            }
        }

        public decimal Menge { get { return menge; }
            set
            {
                // Zero or negative quantities become 1, for example −3 gives 1; this also applies
                // to values set by Load.
                menge = value <= decimal.Zero ? decimal.One : value;
            }
        }

        /// <summary>
        /// The Packplan property is read first so the lazy load runs before the packplan field is
        /// used.
        /// </summary>
        public override string Beschreibung { get { return (Packplan == null ? "" : packplan.Nummer + " - " + packplan.Bezeichnung); } }

        public override void Delete()
        {
            DbConnection.Current.nonquery("DELETE FROM vdapackplanzuordnung WHERE VariantenID=" + this.VariantenID + " AND VdaPackplanID=" + this.PackplanID);
        }

        public override void Save()
        {
            // Deleting the matching pair first makes Save act as an upsert. menge is formatted
            // with the invariant culture so the SQL always gets a dot as the decimal separator.
            this.Delete();
            string sql = "INSERT INTO vdapackplanzuordnung (VariantenID,VdaPackplanID,fpMenge) VALUES (" +
                this.VariantenID + "," + this.PackplanID + "," + DbTools.ValueToDBValue(this.menge.ToString(System.Globalization.CultureInfo.InvariantCulture)) + ")";
            DbConnection.Current.nonquery(sql);
        }

        public static List<PackplanZuordnung> Load(Variante Artikel)
        {
            List<PackplanZuordnung> Liste = PackplanZuordnung.Load("p.VariantenID=" + Artikel.ID);
            foreach (PackplanZuordnung PZ in Liste)
            {
                PZ.parentArtikel = Artikel;
            }
            return Liste ;
        }
        public static List<PackplanZuordnung> Load(Packplan Packplan)
		{
            return PackplanZuordnung.Load("p.VdaPackplanID="+Packplan.ID);
		}
        private static List<PackplanZuordnung> Load(string Where)
        {
            List<PackplanZuordnung> Liste = new List<PackplanZuordnung>();
            string sql = "SELECT p.*,v.aArtikelNummer,v.aBez" +
                " FROM vdapackplanzuordnung p" +
                " JOIN varianten v ON v.VariantenID=p.VariantenID";
            // An empty filter would load every assignment; every caller shown here passes a
            // condition.
            if (Where.Length > 0) sql += " WHERE " + Where;
            using (var reader = DbConnection.Current.getResultReaderEx(sql))
            {
                while (reader.Read())
                {
                    var vpz = new PackplanZuordnung();
                    vpz.ArtikelBezeichnung = reader.GetString("aBez");
                    vpz.ArtikelNummer = reader.GetString("aArtikelNummer");
                    vpz.Menge = reader.GetDecimal("fpMenge");
                    vpz.VariantenID = reader.GetInt32("VariantenID");
                    vpz.PackplanID = reader.GetInt32("VdaPackplanID");
                    Liste.Add(vpz);
                }
            }
            return Liste;
        }

        public static PackplanZuordnung Load(int VariantenID, int PackplanID)
		{
            List<PackplanZuordnung> Liste = PackplanZuordnung.Load("p.VdaPackplanID=" + PackplanID + " AND p.VariantenID=" + VariantenID);
            if (Liste.Count > 0) return Liste[0]; else return null;
		}
    }
}
