/*
 * Represents one planned stock transfer line of an inventory, stored in
 * zuordnunglagerbuchungselektion. A line holds an article, two quantities, a source and a target
 * location given as Ort, Bereich and Platz keys, an optional target Ausstattung key, and a list of
 * ZuordnungLagerbuchungLeo child rows. Objects are created empty, loaded by key, or seeded with
 * locations from a LagerbuchungSelektion. Insert and Update write the row and then the child list
 * inside one transaction, each child receiving this row's key as SelektionsID. Load reads the row,
 * its child list, and the article number and description from varianten.
 */
using System;
using System.Data.Odbc;
using System.Collections.Generic;
using System.Text;
using WaWi.Artikel.Lagerverwaltung;
using PersonalModul.Ausstattung;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;

namespace Daten.Wawi.Artikel.Inventur
{
    public class ZuordnungLagerbuchungselektion : IZuordnungSelektion
    {
        private User user;
        private DbConnection dbConn;
        public decimal menge;
        public decimal umlagerungsmenge;
        public int artikelID;
        public int ausgangsLagerOrtID;
        public int ausgangsLOBereichID;
        public int ausgangsLOPlatzID;
        public int InventurID;
        public int ziellagerOrtID;
        public int zielLOBereichID;
        public int zielLOPlatzID;
        /// <summary>
        /// Stays 0 until Insert assigns the generated key or Load sets it from the requested key.
        /// Update and the child rows depend on this value.
        /// </summary>
        public int ZuordnungLagerbuchungselektionID;
        /// <summary>
        /// Ausstattung, der die Ursache für eine Pseudovariante ist, deren "echte" Variante umgelagert werden soll
        /// </summary>
        public int ZielAusstattungsID;
        public string artikelBez;
        public string artikelNummer;
        /// <summary>
        /// Child rows written by Insert and Update. Load replaces the whole list with the result of
        /// Listeladen.
        /// </summary>
        public List<ZuordnungLagerbuchungLeo> leoobjektliste = new List<ZuordnungLagerbuchungLeo>();

        public ZuordnungLagerbuchungselektion(User User)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
        }

        public ZuordnungLagerbuchungselektion(User User, int ZuordID) : this(User)
        {
            Load(ZuordID); 
        }

        /// <summary>
        /// Copies only the six source and target location keys. Article, quantities and target
        /// Ausstattung stay at their defaults, and no row is written until Insert is called.
        /// </summary>
        public ZuordnungLagerbuchungselektion(User User,LagerbuchungSelektion Selekt,int InventurID) : this(User)
        {
            this.InventurID = InventurID;
            ausgangsLagerOrtID = Selekt.ausgangsLagerOrtID;
            ausgangsLOBereichID = Selekt.ausgangsLOBereichID;
            ausgangsLOPlatzID = Selekt.ausgangsLOPlatzID;
            ziellagerOrtID = Selekt.zielLagerOrtID;
            zielLOBereichID = Selekt.zielLOBereichID;
            zielLOPlatzID = Selekt.zielLOPlatzID;
        }
       
        public int ZuordnungsID
        {
            get { return this.ZuordnungLagerbuchungselektionID; }
        }

        /// <summary>
        /// True only when GetLagerBereich returns a Bereich for the target Bereich key and that
        /// Bereich is of type Ausstattungslager. A null result gives false.
        /// </summary>
        public bool SchlüsselAnlegung
        {
            get 
            {
                LagerBereich bereich = LagerManager.GetLagerBereich(this.zielLOBereichID);
                return bereich != null && bereich.LagerTyp == LagerTyp.Ausstattungslager;
            }
        }

        /// <summary>
        /// Same test as SchlüsselAnlegung, but applied to the source Bereich key instead of the
        /// target one.
        /// </summary>
        public bool SchlüsselLöschung
        {
            get
            {
                LagerBereich bereich = LagerManager.GetLagerBereich(this.ausgangsLOBereichID);
                return bereich != null && bereich.LagerTyp == LagerTyp.Ausstattungslager;
            }
        }

        /// <summary>
        /// The getter builds a new Ausstattung object on every read, and a key of 0 or below means
        /// none. The setter stores only the key, with null stored as 0.
        /// </summary>
        public Ausstattung ZielAusstattung
        {
            get
            {
                if (this.ZielAusstattungsID <= 0)
                    return null;
                return new Ausstattung(this.user, this.ZielAusstattungsID, false, false);
            }
            set
            {
                this.ZielAusstattungsID = value == null ? 0 : value.AusstattungsID;
            }
        }

        #region Methoden
        /// <summary>
        /// The Frominterface flag is ignored. The call goes straight to the static single-row
        /// delete, so it can remove any row by key, not only this instance's row.
        /// </summary>
        public void DeleteZuordnungEinzeln(User User,int ID,bool Frominterface)
        {

            DeleteZuordnungEinzeln(User, ID);
        }

        /// <summary>
        /// The row insert and all child inserts share one transaction, so a failing child insert
        /// rolls back the main row as well. In the database, a ZielAusstattungsID of 0 or below is
        /// written as null.
        /// </summary>
        public void Insert()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                this.ZuordnungLagerbuchungselektionID = dbConn.InsertValues_ID("zuordnunglagerbuchungselektion",
                    new Parameter[] 
                    { 
                        new Parameter("InventurID" ,this.InventurID),    
                        new Parameter("ArtikelID" ,this.artikelID),                       
                        new Parameter("Menge" ,this.menge),
                        new Parameter("Umlagerungsmenge" ,this.umlagerungsmenge),
                        new Parameter("AusgangsLagerOrtID" ,this.ausgangsLagerOrtID),
                        new Parameter("AusgangsLOBereichID" ,this.ausgangsLOBereichID),
                        new Parameter("AusgangsLOPlatzID" ,this.ausgangsLOPlatzID),
                        new Parameter("ZiellagerOrtID" ,this.ziellagerOrtID),
                        new Parameter("ZielLOBereichID" ,this.zielLOBereichID),
                        new Parameter("ZielLOPlatzID" ,this.zielLOPlatzID),
                        new Parameter("ZielAusstattungsID" ,this.ZielAusstattungsID <= 0 ? null : this.ZielAusstattungsID),
                    });
                // Children are saved after the insert because leolistespeichern stamps each child
                // with the key generated just before.
                if (this.leoobjektliste.Count > 0) this.leolistespeichern();
                dbConn.Commit_OBSOLETE();

            }
            catch (Exception exc)
            {
                dbConn.Rollback_OBSOLETE();
                throw exc;
            }
        }

        /// <summary>
        /// Sets each child's SelektionsID to this row's key and inserts it. This assumes the key is
        /// already valid, as it is after InsertValues_ID or Load.
        /// </summary>
        private void leolistespeichern()
        {
            foreach (ZuordnungLagerbuchungLeo org in leoobjektliste)
            {
                org.SelektionsID = this.ZuordnungLagerbuchungselektionID;
                org.Insert();
            }
        }

        /// <summary>
        /// Any failure in the first block, including a missing row or an error while loading the
        /// child list, is reported with the same translated message containing ZuordID.
        /// </summary>
        private void Load(int ZuordID)
        {
            try
            {
                using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM zuordnunglagerbuchungselektion WHERE ZuordnungLagerbuchungselektionID=" + ZuordID.ToString()))
                {
                    if (!dr.Read()) throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Zuordnungselektionsvorgabe #{0} aufgetreten.",ZuordID));
                    this.ZuordnungLagerbuchungselektionID = ZuordID;
                    this.InventurID = dr.GetInt32("InventurID");
                    this.artikelID = dr.GetInt32("ArtikelID");
                    this.menge = dr.GetDecimal("Menge");
                    this.umlagerungsmenge = dr.GetDecimal("Umlagerungsmenge");
                    this.ausgangsLagerOrtID = dr.GetInt32("AusgangsLagerOrtID");
                    this.ausgangsLOBereichID = dr.GetInt32("AusgangsLOBereichID");
                    this.ausgangsLOPlatzID = dr.GetInt32("AusgangsLOPlatzID");
                    this.ziellagerOrtID = dr.GetInt32("ZiellagerOrtID");
                    this.zielLOBereichID = dr.GetInt32("ZielLOBereichID");
                    this.zielLOPlatzID = dr.GetInt32("ZielLOPlatzID");
                    // A null ZielAusstattungsID is mapped back to 0, mirroring Insert and Update,
                    // which write values of 0 or below as null.
                    this.ZielAusstattungsID = dr.GetNullableInt("ZielAusstattungsID") ?? 0;
                }
                // The child list is fetched by a helper object that is given only this row's key.
                ZuordnungLagerbuchungLeo zulagleo = new ZuordnungLagerbuchungLeo(user);
                zulagleo.selektionsID = this.ZuordnungLagerbuchungselektionID;
                this.leoobjektliste = zulagleo.Listeladen();
            }
            catch (Exception)
            { throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Zuordnungselektionsvorgabe #{0} aufgetreten.",ZuordID)); }


            try
            {
                // artikelID is matched against VariantenID. Column 0 supplies artikelNummer and
                // column 1 supplies artikelBez, so the selected column order must stay aNumber
                // then aBez.
                using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT aArtikelNummer,aBez FROM varianten WHERE VariantenID=" + this.artikelID.ToString()))
                {
                    if (!dr.Read()) throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Artikelnummer aus dem Basisartikel#'{0}' aufgetreten.",this.artikelID));
                    this.artikelNummer = dr.GetString(0);
                    this.artikelBez = dr.GetString(1);
                }
            }
            catch (Exception)
            {throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Artikelnummer aus dem Basisartikel#'{0}' aufgetreten.",this.artikelID));}
        }

        /// <summary>
        /// Clears only the quantity and the child list. Because Update rewrites children only when
        /// the list is non-empty, a later Update leaves the stored child rows unchanged.
        /// </summary>
        public void Reset()
        {
            this.menge = 0;
            this.leoobjektliste.Clear();
        }

        public void Update()
        {
            try
            {
                this.dbConn.BeginTransaction_OBSOLETE();

                dbConn.UpdateValues("zuordnunglagerbuchungselektion","ZuordnungLagerbuchungselektionID=" +ZuordnungLagerbuchungselektionID.ToString(),
                    new Parameter[] 
                    { 
                        new Parameter("InventurID" ,this.InventurID),    
                        new Parameter("ArtikelID" ,this.artikelID),                       
                        new Parameter("Menge" ,this.menge),
                        new Parameter("Umlagerungsmenge" ,this.umlagerungsmenge),
                        new Parameter("AusgangsLagerOrtID" ,this.ausgangsLagerOrtID),
                        new Parameter("AusgangsLOBereichID" ,this.ausgangsLOBereichID),
                        new Parameter("AusgangsLOPlatzID" ,this.ausgangsLOPlatzID),
                        new Parameter("ZiellagerOrtID" ,this.ziellagerOrtID),
                        new Parameter("ZielLOBereichID" ,this.zielLOBereichID),
                        new Parameter("ZielLOPlatzID" ,this.zielLOPlatzID),
                        new Parameter("ZielAusstattungsID" ,this.ZielAusstattungsID <= 0 ? null : this.ZielAusstattungsID),
                    });
                // Stored children are deleted and rewritten only when the in-memory list has
                // entries. With an empty list, only the main row is updated.
                if (this.leoobjektliste.Count > 0)
                {
                    // lösche alles, was in der Datenbank mit der Selektionsvorlage verbunden ist
                    ZuordnungLagerbuchungLeo.zuordnungenlöschen(this.ZuordnungLagerbuchungselektionID);
                    this.leolistespeichern();
                }

                dbConn.Commit_OBSOLETE();

            }
            catch (Exception exc)
            {
                dbConn.Rollback_OBSOLETE();
                throw exc;
            }
        }

        /// <summary>
        /// ID is an InventurID, not a row key, so every transfer line of that inventory is deleted
        /// in one transaction.
        /// </summary>
        public static void DeleteZuordnung(User User, int ID)
        {
            DbConnection dbCon = User.Datenbankverbindung;
            try
            {
                dbCon.BeginTransaction_OBSOLETE();
                dbCon.nonquery("DELETE FROM zuordnunglagerbuchungselektion WHERE InventurID=" + ID.ToString());
                dbCon.Commit_OBSOLETE();
            }
            catch (Exception e)
            {
                dbCon.Rollback_OBSOLETE();
                throw e;
            }
        }

        /// <summary>
        /// Deletes the single row whose key equals ID, inside its own transaction, and rolls back
        /// and rethrows on failure.
        /// </summary>
        public static void DeleteZuordnungEinzeln(User User, int ID)
        {
            DbConnection dbCon = User.Datenbankverbindung;
            try
            {
                dbCon.BeginTransaction_OBSOLETE();
                dbCon.nonquery("DELETE FROM zuordnungLagerbuchungselektion WHERE ZuordnungLagerbuchungselektionID=" + ID.ToString());
                dbCon.Commit_OBSOLETE();
            }
            catch (Exception e)
            {
                dbCon.Rollback_OBSOLETE();
                throw e;
            }
        }
        #endregion
    }
}
