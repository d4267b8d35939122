/*
 * Models the follow-up entries attached to an article variant and reads them from the database.
 * The abstract base FolgeverarbeitungsObjekt holds the owning variant, the entry type and a row
 * id, and treats an entry without a valid id as new. It leaves Save and Delete to each subclass.
 * Alternativartikel keeps a substitute variant with quantity, scope and usage flags in the
 * folgeartikel table. The static loaders gather surcharges, follow-up and alternative products and
 * pack-plan assignments of a variant into one list, in that order; GetFolgeverarbeitungsObjekte
 * also descends into nested follow-up products and their surcharges. FolgeverarbeitungsTyp
 * supplies the type IDs that rows are filtered by through eTyp.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Artikelstamm.Folgeverarbeitung
{
    /// <summary>
    /// An alternative-product row linking the parent variant to a substitute variant; the base id
    /// is the folgeartikel row key that Save and Delete match on.
    /// </summary>
    public class Alternativartikel : FolgeverarbeitungsObjekt
    {
        /// <summary>
        /// Cache for the substitute variant; it stays null until FolgeArtikel is first read or
        /// assigned, while folgeArtikelID is what the reader constructor fills.
        /// </summary>
        private Variante folgeArtikel;
        private int folgeArtikelID;
        #region constructors
        /// <summary>
        /// Default for entries created in memory; the reader constructor overwrites it from
        /// eVorschlagen, or with ImmerVorschlagen when reading that column throws.
        /// </summary>
        private AlternativartikelAnwendung alternativartikelAnwendung = AlternativartikelAnwendung.WennNichtLieferbar | AlternativartikelAnwendung.WennNurIndirektLieferbar;
        private WaWiBereich gültigkeitsBereich = WaWiBereich.EinkaufUndVerkauf;
        private decimal menge = decimal.One;
        #region CloneCTOR
        public Alternativartikel(Alternativartikel A)
           : base(A)
        {
            this.alternativartikelAnwendung = A.alternativartikelAnwendung;
            this.gültigkeitsBereich = A.gültigkeitsBereich;
            // Reading through the FolgeArtikel property loads the source's variant if only its id
            // was known, so the copy holds that same loaded instance.
            this.folgeArtikel = A.FolgeArtikel;
            this.folgeArtikelID = A.folgeArtikelID;
            this.menge = A.menge;
        }
        #endregion

        public Alternativartikel(Variante Artikel)
            : base(Artikel, FolgeverarbeitungsTyp.AlternativArtikel)
        {
        }
        /// <summary>
        /// The key column folgeartikel becomes the base id, and the substitute variant is only
        /// loaded later, on first access to FolgeArtikel.
        /// </summary>
        public Alternativartikel(Variante Artikel, IDataReaderEx RD)
            : base(Artikel, FolgeverarbeitungsTyp.AlternativArtikel, RD.GetInt32("folgeartikel"))
        {
            GültigkeitsBereich = WaWiBereich.GetByID(RD.GetInt32("eWaWiBereich"));
            folgeArtikelID = RD.GetInt32("FolgeArtikelID");
            menge = RD.GetDecimal("fpMenge");
            // Spalte aus DB might not exist
            try
            {
                // The stored integer is cast straight to the flags enum, so combined flags such as
                // the default pair round-trip through the column.
                alternativartikelAnwendung = (AlternativartikelAnwendung)RD.GetInt32("eVorschlagen");
            }
            catch { alternativartikelAnwendung = AlternativartikelAnwendung.ImmerVorschlagen; }
        }
        #endregion

        #region commonly used properties
        public AlternativartikelAnwendung AlternativartikelAnwendung
        {
            get { return alternativartikelAnwendung; }
            set { alternativartikelAnwendung = value; }
        }
        public WaWiBereich GültigkeitsBereich { get { return gültigkeitsBereich; } set { gültigkeitsBereich = value; } }
        public Variante FolgeArtikel
        {
            get
            {
                // Loads at most once: after a load folgeArtikel is non-null, so later reads return
                // the cached variant; with an invalid id the getter returns whatever was assigned,
                // possibly null.
                if (DatensatzToolkit.IsValidID(folgeArtikelID) && folgeArtikel == null)
                    folgeArtikel = Variante.Load(folgeArtikelID);
                return folgeArtikel;
            }
            set
            {
                folgeArtikel = value;
                // Keeps the id in step with the assigned variant so a later lazy load or Save
                // refers to the same variant.
                folgeArtikelID = value.GetNullSafeID();
            }
        }

        public decimal Menge { get { return menge; } set { menge = value; } }



        /// <summary>
        /// For example Menge 2 and a substitute named "Schraube" give "2 mal Schraube"; reading
        /// FolgeArtikel here may trigger the lazy load.
        /// </summary>
        public override string Beschreibung { get { return this.Menge.ToString() + " mal " + this.FolgeArtikel.Bezeichnung; } }
        #endregion
        #region superclass overrides
        public override void Delete()
        {
            DbConnection.Current.DeleteRow("folgeartikel", "FolgeArtikel=" + id.ToString());
        }
        public override void Save()
        {
            // A parent variant is required because it supplies the ArtikelID column.
            if (parentArtikel == null)
            {
                throw new ZephirIllegalOperationException();
            }

            // For this type the threshold columns fpSchwelle and fpSchwelleBis are always written
            // as zero.
            Parameter[] pp = new Parameter[] { 
				new Parameter("eTyp",WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsTyp.AlternativArtikel) , 
				new Parameter("eWaWiBereich",this.gültigkeitsBereich) , 
				new Parameter("eVorschlagen",this.alternativartikelAnwendung) , 
                new Parameter("fpMenge",this.menge),
                new Parameter("FolgeArtikelID",this.FolgeArtikel),
				new Parameter("ArtikelID",this.parentArtikel),
				new Parameter("fpSchwelle",decimal.Zero),
				new Parameter("fpSchwelleBis",decimal.Zero)
			};
            // An insert stores the generated key in id, so IsNew turns false and the next Save on
            // the same object updates that row.
            if (IsNew)
            {
                id = DbConnection.Current.InsertValues_ID("folgeartikel", pp);
            }
            else
            {
                DbConnection.Current.UpdateValues("folgeartikel", "FolgeArtikel=" + id.ToString(), pp);
            }
        }
        #endregion
    }
    /// <summary>
    /// Common base for all follow-up entries of a variant; it holds the owner, the type and the row
    /// id, while each subclass decides which table Save and Delete use.
    /// </summary>
    public abstract class FolgeverarbeitungsObjekt
    {
        #region Alter Code
        protected Variante parentArtikel;
        private FolgeverarbeitungsTyp typ;
        protected int id;
        #endregion
        #region Properties
        public abstract string Beschreibung { get; }
        #endregion

        public FolgeverarbeitungsObjekt()
        {
        }

        public FolgeverarbeitungsObjekt(FolgeverarbeitungsObjekt Original)
        {
            this.id = Original.id;
            this.parentArtikel = Original.parentArtikel;
            this.typ = Original.typ;
        }
        public FolgeverarbeitungsObjekt(Variante ParentArtikel, FolgeverarbeitungsTyp Typ)
        {
            this.parentArtikel = ParentArtikel;
            this.typ = Typ;
        }
        public FolgeverarbeitungsObjekt(Variante ParentArtikel, FolgeverarbeitungsTyp Typ, int ID)
        {
            this.parentArtikel = ParentArtikel;
            typ = Typ;
            id = ID;
        }

        #region commonly used properties
        public FolgeverarbeitungsTyp FolgeverarbeitungsTyp { get { return typ; } set { typ = value; } }

        public Variante ElterArtikel { get { return parentArtikel; } set { parentArtikel = value; } }
        /// <summary>
        /// An entry built without an id, for example id 0 from the two-argument constructor, counts
        /// as new.
        /// </summary>
        public bool IsNew { get { return !id.IsValidID(); } }

        public int ID { get { return id; } set { id = value; } }
        #endregion

        #region superclass implement
        public abstract void Delete();
        public abstract void Save();
        #endregion

        #region comment statics
        /// <summary>
        /// Collects, transitively, every variant that lists the given one as a follow-up of any
        /// eTyp. The Contains check skips already collected IDs, so each ID is added once and a
        /// cycle ends. For example, with A→B and B→C, FindParents(C) adds B and then A; C itself
        /// appears only if a cycle leads back to it.
        /// </summary>
        private static void FindParents(int ChildArtikelID, System.Collections.Generic.List<int> ParentArtikels)
        {
            string sql = "SELECT ArtikelID FROM folgeartikel WHERE FolgeArtikelID = " + ChildArtikelID;
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sql))
            {
                while (reader.Read())
                {
                    var parent = reader.GetInt32("ArtikelID");
                    if (ParentArtikels.Contains(parent) == false)
                    {
                        ParentArtikels.Add(parent);
                        FindParents(parent, ParentArtikels);
                    }
                }
            }
        }

        /// <summary>
        /// Flat variant of the loader that reads through the current user's connection and does not
        /// descend into nested follow-up products. ORDER BY eTyp puts follow-ups (1) before
        /// alternatives (2).
        /// </summary>
        public static FolgeverarbeitungsObjekt[] GetFolgeverarbeitungsObjekte1(Variante artikel)
        {
            System.Collections.Generic.List<FolgeverarbeitungsObjekt> liste = new System.Collections.Generic.List<FolgeverarbeitungsObjekt>();
            using (IDataReaderEx RD = WindowsControlLibrary.Benutzerverwaltung.User.Current.Datenbankverbindung.getResultReaderEx("SELECT * FROM rohstoffaufpreis WHERE VariantenID=" + artikel.ID))
            {
                while (RD.Read())
                {
                    liste.Add(new RohstoffZuschlag(artikel, RD));
                }
            }
            using (IDataReaderEx RD = WindowsControlLibrary.Benutzerverwaltung.User.Current.Datenbankverbindung.getResultReaderEx("SELECT * FROM folgeartikel WHERE ArtikelID=" + artikel.ID + " AND (eTyp=" + FolgeverarbeitungsTyp.FolgeArtikel.ID + " OR eTyp=" + FolgeverarbeitungsTyp.AlternativArtikel.ID + ") ORDER BY eTyp"))
            {
                while (RD.Read())
                {
                    if (FolgeverarbeitungsTyp.AlternativArtikel.ID == RD.GetInt32("eTyp"))
                    {
                        liste.Add(new Alternativartikel(artikel, RD));
                    }
                    else
                    {
                        liste.Add(new Folgeartikel(artikel, RD));
                    }
                }
            }
            foreach (PackplanZuordnung pz in PackplanZuordnung.Load(artikel))
            {
                liste.Add(pz);
            }

            return liste.ToArray();
        }
        /// <summary>
        /// Like GetFolgeverarbeitungsObjekte1, but after each direct follow-up it appends that
        /// product's own surcharges and its nested follow-ups, so the list is ordered depth-first
        /// per follow-up.
        /// </summary>
        public static FolgeverarbeitungsObjekt[] GetFolgeverarbeitungsObjekte(Variante artikel)
        {
            System.Collections.Generic.List<FolgeverarbeitungsObjekt> liste = new System.Collections.Generic.List<FolgeverarbeitungsObjekt>();
            Folgeartikel fold = null;
            string sql = "SELECT * FROM rohstoffaufpreis WHERE VariantenID=" + artikel.ID;
            using (IDataReaderEx RD = DbConnection.Current.getResultReaderEx(sql))
            {
                while (RD.Read())
                {
                    liste.Add(new RohstoffZuschlag(artikel, RD));
                }
            }
            string sql1 = "SELECT * FROM folgeartikel WHERE ArtikelID=" + artikel.ID + " AND (eTyp=" + FolgeverarbeitungsTyp.FolgeArtikel.ID + " OR eTyp=" + FolgeverarbeitungsTyp.AlternativArtikel.ID + ") ORDER BY eTyp";
            using (IDataReaderEx RD = DbConnection.Current.getResultReaderEx(sql1))
            {
                while (RD.Read())
                {
                    if (FolgeverarbeitungsTyp.AlternativArtikel.ID == RD.GetInt32("eTyp"))
                    {
                        liste.Add(new Alternativartikel(artikel, RD));
                    }
                    else
                    {
                        fold = new Folgeartikel(artikel, RD);
                        liste.Add(fold);
                        // Surcharges of the follow-up product are appended right after it, with
                        // the follow-up variant as their parent rather than the queried article.
                        string sql2 = "SELECT * FROM rohstoffaufpreis WHERE VariantenID=" + fold.FolgeArtikel.ID;
                        using (IDataReaderEx RD1 = DbConnection.Current.getResultReaderEx(sql2))
                        {
                            while (RD1.Read())
                            {
                                liste.Add(new RohstoffZuschlag(fold.FolgeArtikel, RD1));
                            }
                        }
                        // Recurses while tracking the products on the current path, so a cycle
                        // among follow-up products ends.
                        GetNestedFolgeartikel(fold.FolgeArtikel.ID, liste, fold.FolgeArtikel);
                    }
                }
            }
            foreach (PackplanZuordnung pz in PackplanZuordnung.Load(artikel))
            {
                liste.Add(pz);
            }

            return liste.ToArray();
        }
        /// <summary>
        /// Loads only rows of type Gebindeträger (ID 7) for the variant; ORDER BY eTyp has no
        /// effect on order within this single type.
        /// </summary>
        public static FolgeverarbeitungsObjekt[] GetGebindeträger(Variante Artikel)
        {
            System.Collections.Generic.List<FolgeverarbeitungsObjekt> Liste = new System.Collections.Generic.List<FolgeverarbeitungsObjekt>();
            string sqa = "SELECT * FROM folgeartikel WHERE ArtikelID=" + Artikel.ID + " AND eTyp=" + FolgeverarbeitungsTyp.Gebindeträger.ID + " ORDER BY eTyp";
            using (var reader = DbConnection.Current.getResultReaderEx(sqa))
            {
                while (reader.Read())
                {
                    Liste.Add(new WaWi.Artikel.Gebindeverwaltung.Gebindeträger(Artikel, reader));
                }
            }

            return Liste.ToArray();
        }

        /// <summary>
        /// Only rows with eTyp FolgeArtikel are treated as follow-up products; other eTyp values
        /// stored in this table are skipped.
        /// </summary>
        private static void GetNestedFolgeartikel(int folgeArtikelID, System.Collections.Generic.List<FolgeverarbeitungsObjekt> liste, Variante artikel)
        {
            GetNestedFolgeartikel(folgeArtikelID, liste, artikel, new System.Collections.Generic.List<int>());
        }

        /// <summary>
        /// pfad holds the chain of product IDs currently being expanded. The entry is removed again
        /// on return, so a product reached by two separate branches is expanded in both, and only a
        /// repeat within one chain is blocked. For example, with B→C and C→B, starting at B gives
        /// pfad [B, C]; the C→B entry is still listed, but B is not expanded again.
        /// </summary>
        private static void GetNestedFolgeartikel(int folgeArtikelID, System.Collections.Generic.List<FolgeverarbeitungsObjekt> liste, Variante artikel, System.Collections.Generic.List<int> pfad)
        {
            pfad.Add(folgeArtikelID);
            string sql = "SELECT * FROM folgeartikel WHERE ArtikelID=" + folgeArtikelID + " AND eTyp=" + FolgeverarbeitungsTyp.FolgeArtikel.ID + " ORDER BY eTyp";
            using (IDataReaderEx RD = DbConnection.Current.getResultReaderEx(sql))
            {
                while (RD.Read())
                {
                    if (FolgeverarbeitungsTyp.AlternativArtikel.ID != RD.GetInt32("eTyp"))
                    {
                        // The entry's parent is the intermediate product being expanded, not the
                        // article the top-level loader was called for.
                        Folgeartikel fa = new Folgeartikel(artikel, RD);
                        liste.Add(fa);
                        string sql1 = "SELECT * FROM rohstoffaufpreis WHERE VariantenID=" + fa.FolgeArtikel.ID;
                        using (IDataReaderEx RD1 = DbConnection.Current.getResultReaderEx(sql1))
                        {
                            while (RD1.Read())
                            {
                                liste.Add(new RohstoffZuschlag(fa.FolgeArtikel, RD1));
                            }
                        }
                        // The check comes after the entry and its surcharges are added, so the
                        // edge that closes a cycle still appears once in the list.
                        if (!pfad.Contains(fa.FolgeArtikel.ID))
                            GetNestedFolgeartikel(fa.FolgeArtikel.ID, liste, fa.FolgeArtikel, pfad);
                    }
                }
            }
            pfad.RemoveAt(pfad.Count - 1);
        }

        /// <summary>
        /// Returns the transitive parents in discovery order; the starting ID is included only if a
        /// cycle leads back to it.
        /// </summary>
        public static System.Collections.Generic.List<int> GetParentArtikelsIDs(int artikelID)
        {
            System.Collections.Generic.List<int> ret = new System.Collections.Generic.List<int>();
            FindParents(artikelID, ret);
            return ret;
        }
        #endregion
    }
    /// <summary>
    /// Enum-like wrapper whose numeric IDs are what the eTyp column stores; labels are translated
    /// once, when the static fields are initialised.
    /// </summary>
    public class FolgeverarbeitungsTyp : WindowsControlLibrary.Base.EnumWrapper
    {
        public static readonly FolgeverarbeitungsTyp Unbekannt = new FolgeverarbeitungsTyp(0, Sprachtools.Translate("Unbekannt"));
        public static readonly FolgeverarbeitungsTyp FolgeArtikel = new FolgeverarbeitungsTyp(1, Sprachtools.Translate("Folgeartikel"));
        public static readonly FolgeverarbeitungsTyp AlternativArtikel = new FolgeverarbeitungsTyp(2, Sprachtools.Translate("Alternativartikel"));

        public static readonly FolgeverarbeitungsTyp Rohstoffaufpreis = new FolgeverarbeitungsTyp(3, Sprachtools.Translate("Rohstoffaufpreis"));
        public static readonly FolgeverarbeitungsTyp Packplan = new FolgeverarbeitungsTyp(6, Sprachtools.Translate("Packplan"));
        public static readonly FolgeverarbeitungsTyp Gebindeträger = new FolgeverarbeitungsTyp(7, Sprachtools.Translate("Gebindeträger"));

        private FolgeverarbeitungsTyp( int id , string bez ) : base( id , bez , null ) { }
        public static new FolgeverarbeitungsTyp GetByID( int val ) { return (FolgeverarbeitungsTyp)WindowsControlLibrary.Base.EnumWrapper.GetByID( typeof( FolgeverarbeitungsTyp ) , val ); }

        public static new FolgeverarbeitungsTyp[] GetValues() { return (FolgeverarbeitungsTyp[])WindowsControlLibrary.Base.EnumWrapper.GetValues( typeof( FolgeverarbeitungsTyp ) ); }
    }
}
