/*
 * Represents one option attached to a base article: a row in artikeloption (base article, global
 * option, position, label) joined to the global option data in globaleoptionen, which is inherited
 * from GlobaleOption. Objects come from three constructors (load by ID, copy to another base
 * article, create for a global option) or in bulk from AlleArtikelOptionen, which fills fields
 * straight from a reader through the private constructor. The copying and creating constructors
 * insert the artikeloption row at once, so an ID exists before Save, and Save later rewrites only
 * the artikeloption columns. Discard uses the isnew flag to delete a row that was created but
 * never saved, and Delete removes the option values before the option row.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.LaufendeNummern;
using WaWi.Artikel.GlobaleOptionen;

namespace WaWi.Artikel.Optionen
{
    /// <summary>
    /// Besides its own key it carries the global option's fields from the base class, so ID and
    /// GlobaleOptionID name rows of two different tables.
    /// </summary>
    public class ArtikelOption2 : GlobaleOption, IDatensatz, IDatabaseRow
    {
        #region Felder
        /// <summary>
        /// Primary key of the artikeloption row; loading, OptionsWerte, Delete and Save use it in
        /// their WHERE clauses.
        /// </summary>
        private int artikelOptionID;
        /// <summary>
        /// Base article this option belongs to; it is written on insert and again on every Save.
        /// </summary>
        private int basisartikelID;
        #endregion
        #region Konstruktoren
        /// <summary>
        /// Leaves the fields at their defaults and runs no query; AlleArtikelOptionen uses it and
        /// sets the fields itself from each reader row.
        /// </summary>
        private ArtikelOption2(User User) : base()
    {
       this.user = User;
     }
        /// <summary>
        /// Loads one existing option with a single join query; when no row matches,
        /// ZephirRecordNotFoundException is thrown and no object is returned.
        /// </summary>
        public ArtikelOption2(User User, int ArtikelOptionID) : base()
        {
            this.user = User;
            this.artikelOptionID = ArtikelOptionID;
            // Reset before the query and overwritten from the row when the row exists.
            this.optionenID = 0;


            //Laden
            string sqlString = "ao.BasisArtikelID,ao.OptionenID,ao.Position,ao.aBezeichnung,go.aBemerkung,go.WarengruppeID,go.HerstellerID,go.FolgeOptionenID,go.aNummer,go.Stellen";
            // Each artikeloption row names its global option through OptionenID; the join adds
            // that option's remark, product group, manufacturer, follow-up option, number and
            // digit count.
            string tables = "artikeloption ao JOIN globaleoptionen go ON ao.OptionenID=go.OptionenID";
            string condition = "ArtikelOptionID=" + artikelOptionID.ToString();
            using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT " + sqlString + " FROM " + tables + " WHERE " + condition))
            {
                if (reader.Read())
                {
                    basisartikelID = reader.GetInt32("BasisartikelID");
                    optionenID = reader.GetInt32("OptionenID");
                    position = reader.GetInt32("Position");
                    bezeichnung = reader.GetString("aBezeichnung");
                    bemerkung = reader.GetString("aBemerkung");
                    stellen = reader.GetInt32("Stellen");
                    // WarengruppeID, HerstellerID and FolgeOptionenID are read with
                    // GetNullsafeInt, unlike the other columns, so these three may be NULL in the
                    // database.
                    warengruppeID = reader.GetNullsafeInt("WarengruppeID");
                    herstellerID = reader.GetNullsafeInt("HerstellerID");
                    //Folgeoption
                    folgeOptionID = reader.GetNullsafeInt("FolgeOptionenID");
                    //Nummer
                    string number = reader.GetString("aNummer");
                    // The stored number text is wrapped in a LaufendeNummer bound to column
                    // aNummer of the global options table; the Nummer property returns it as text
                    // again.
                    nummer = new LaufendeNummer(dbConn, "aOptionsNr", "GlobaleOptionen", "aNummer", number);
                }
                else
                {
                    throw new ZephirRecordNotFoundException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Artikeloption (ID={0}) konnte nicht geladen werden.", artikelOptionID));
                }
            }
            // A loaded option already matches its database row, so Discard must not delete it.
            isnew = false;
            dirty = false;
        }
        /// <summary>
        /// Copies an option, including its values, to another base article; a target equal to the
        /// source's base article is refused with InvalidOperationException before anything is
        /// written.
        /// </summary>
        public ArtikelOption2(WaWi.Artikel.Artikelstamm.Basisartikel BasisartikelNeu, ArtikelOption2 AO)
        {
            if (BasisartikelNeu.ID == AO.basisartikelID)
                throw new InvalidOperationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Artikeloption kann nicht kopiert werden da der neue Basisartikel gleich dem Basisartikel der zu kopierenden Artikeloption ist."));

            this.user = AO.user;
            this.basisartikelID = BasisartikelNeu.ID;
            this.optionenID = AO.optionenID;
            this.position = AO.position;
            this.bezeichnung = AO.bezeichnung;
            // Position and Bezeichnung are assigned above because they go into this INSERT; the
            // new row exists in the database as soon as this line runs.
            this.artikelOptionID = dbConn.InsertValues_ID("artikeloption", new Parameter("BasisartikelID", this.basisartikelID), new Parameter("OptionenID", base.ID), new Parameter("Position", this.Position), new Parameter("aBezeichnung", this.Bezeichnung));
            this.bemerkung = AO.bemerkung;
            this.stellen = AO.stellen;
            this.warengruppeID = AO.warengruppeID;
            this.herstellerID = AO.herstellerID;
            this.hersteller = AO.hersteller;
            this.folgeOptionID = AO.folgeOptionID;
            this.folgeOption = AO.folgeOption;
            this.nummer = new LaufendeNummer(this.dbConn, "aOptionsNr", "globaleoptionen", "aNummer", AO.Nummer);
            //Optionswerte
            this.optionsWerte = new List<WaWi.Artikel.GlobaleOptionen.GlobalerWert>();
            foreach (ArtikelOptionsWert2 wert in AO.OptionsWerte)
            {
                this.optionsWerte.Add(new ArtikelOptionsWert2(this, wert));
            }

            // isnew is false here although a row was just inserted, so Discard keeps the copy and
            // only Delete removes it.
            this.isnew = false;
            this.dirty = false;
        }
        /// <summary>
        /// Creates an option for a global option on a base article: the base constructor loads the
        /// global option, then a new artikeloption row is inserted at the end of the article's
        /// position order.
        /// </summary>
        public ArtikelOption2(User User, int GlobaleOptionID, int BasisartikelID)
            : base(User, GlobaleOptionID)
        {
            this.user = User;
            this.basisartikelID = BasisartikelID;

            //Position nachfragen
            string posStr = dbConn.gettext("SELECT MAX(Position)+1 FROM artikeloption WHERE BasisartikelID=" + this.basisartikelID.ToString());
            if (posStr == null)
                posStr = "1";
            Position = int.Parse(posStr);
            this.artikelOptionID = dbConn.InsertValues_ID("artikeloption",
                new Parameter("BasisartikelID", this.basisartikelID),
                new Parameter("OptionenID", base.ID),
                new Parameter("Position", this.Position)
                );
            // isnew lets Discard delete the inserted row again if the option is never saved.
            isnew = true;
            dirty = true;
        }
        #endregion
        #region Eigenschaften
        /// <summary>
        /// Alle Optionswerte der Optionen
        /// </summary>
        public List<GlobalerWert> OptionsWerte
        {
            get
            {
                // The query runs on first access only and the list is cached in the field
                // afterwards; the copy constructor fills the field directly, so copies run no
                // query here.
                if (optionsWerte == null)
                {
                    List<int> artoptwerte1 = dbConn.getSingleColumn_Int32("SELECT ArtikelOptionsWerteID FROM artikeloptionswerte WHERE ArtikelOptionID=" + artikelOptionID.ToString());
                    optionsWerte = new List<GlobalerWert>();
                    foreach (int aow in artoptwerte1)
                    {
                        ArtikelOptionsWert2 AOW = new ArtikelOptionsWert2(this.user, this, aow);
                    }
                }
                return optionsWerte;
            }
        }
        /// <summary>
        /// Hersteller
        /// </summary>
        public new WaWi.Geschäftspartner.Lieferant Hersteller
        {
            get { return base.Hersteller; }
        }
        /// <summary>
        /// Die ID der globalen Option, ist dasselbe wieGlobaleOptionID
        /// </summary>
        public new int GlobaleOptionID
        {
            // Returns the global option's ID from the base class, not the artikeloption key
            // returned by ID.
            get { return base.ID; }
        }
        /// <summary>
        /// Die ID der ArtikelOption
        /// </summary>
        public int ID
        {
            // Key of the artikeloption row; Equals and GetHashCode rely on it.
            get { return artikelOptionID; }
        }
        /// <summary>
        /// Die Anzahl an Stellen, die benutzt wird
        /// </summary>
        public new int Stellen
        {
            get { return base.Stellen; }
        }
        /// <summary>
        /// Die ID der Warengruppe dieser Option
        /// Achtung: Nicht jede Option gehört zu einer Warengruppe und ist dann 0
        /// </summary>
        public new int WarengruppeID
        {
            get { return base.WarengruppeID; }
        }
        /// <summary>
        /// Eine interne Bemerkung zu dieser Option
        /// </summary>
        public new string Bemerkung
        {
            get { return base.Bemerkung; }
        }
        /// <summary>
        /// Die fortlaufende Nummer dieser Option
        /// </summary>
        public new string Nummer
        {
            // Returns the text of the running number, not the LaufendeNummer object.
            get { return base.Nummer.Nummer; }
        }

        #endregion
        #region Methoden
        /// <summary>
        /// Eine Option mit deren Optionswerten löschen.
        /// </summary>
        public void Delete()
        {
            //Löschen der zugehörigen Optionswerte
            ArtikelOptionsWert2[] owArray = new ArtikelOptionsWert2[OptionsWerte.Count];
            // The values are copied into an array first, so changes to OptionsWerte made while
            // each value deletes itself cannot disturb the loop.
            OptionsWerte.CopyTo(owArray, 0);

            // An InvalidOperationException from any value ends the loop silently; the remaining
            // values are skipped and the option row below is still deleted.
            try
            {
                for (int j = 0; j != owArray.Length; j++)
                {
                    owArray[j].Delete();
                }
            }
            catch (InvalidOperationException)
            {
            }
            //Löschen der Option
            dbConn.DeleteRow("artikeloption", "ArtikelOptionID=" + artikelOptionID.ToString());
        }

        /// <summary>
        /// Two options are equal when their artikeloption IDs match, whatever their other fields;
        /// GetHashCode returns the same ID, so dictionaries and hash sets agree with Equals.
        /// </summary>
        public override bool Equals(object OBJ)
        {
            ArtikelOption2 other = OBJ as ArtikelOption2;
            if (other == null) return false;
            return other.ID == this.ID;
        }
        public override int GetHashCode()
        {
            return this.ID;
        }

        /// <summary>
        /// Undoes only a creation: a new option is deleted, while a loaded or saved one keeps its
        /// row and just loses the dirty flag; field changes in memory are not reverted.
        /// </summary>
        public void Discard()
        {
            if (this.isnew)
            {
                Delete();
            }
            dirty = false;
        }

        /// <summary>
        /// Writes only the four artikeloption columns; global option fields such as Bemerkung or
        /// Stellen are not stored by this method.
        /// </summary>
        public void Save()
        {
            //Die Daten abspeichern
            dbConn.UpdateValues("artikeloption", "ArtikelOptionID=" + artikelOptionID.ToString(),
                new Parameter("BasisartikelID", this.basisartikelID),
                new Parameter("OptionenID", base.ID),
                new Parameter("Position", this.Position),
                new Parameter("aBezeichnung", this.Bezeichnung)
                    );
            // After a Save, Discard no longer deletes the row.
            isnew = false;
            dirty = false;
        }

        public override string ToString()
        {
            return Bezeichnung;
        }
        #endregion
        #region Statische Methoden

        /// <summary>
        /// Alle Optionen eines Basisartikels auflisten.
        /// </summary>
        /// <param name="BasisartikelID">Die ID des Basisartikels</param>
        public static SortedList<int, ArtikelOption2> AlleArtikelOptionen(int BasisartikelID)
        {
            // Keys are a running index from 0 in Position order, not the positions themselves:
            // positions 3, 7 and 9 give keys 0, 1 and 2.
            SortedList<int, ArtikelOption2> liste = new SortedList<int, ArtikelOption2>();

            //Laden
            string sqlString = "ao.ArtikelOptionID,ao.BasisArtikelID,ao.OptionenID,ao.Position,ao.aBezeichnung,go.aBemerkung,go.WarengruppeID,go.HerstellerID,go.FolgeOptionenID,go.aNummer,go.Stellen";
            string tables = "artikeloption ao JOIN globaleoptionen go ON ao.OptionenID=go.OptionenID";
            string condition = "BasisArtikelID=" + BasisartikelID.ToString() + " ORDER BY Position ASC";
            // Being static, the method takes the connection from DbConnection.Current and the user
            // from User.Current.
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx("SELECT " + sqlString + " FROM " + tables + " WHERE " + condition))
            {
                int index = 0;
                while (reader.Read())
                {
                    ArtikelOption2 ao = new ArtikelOption2(User.Current);
                    ao.artikelOptionID = reader.GetInt32("ArtikelOptionID");
                    ao.basisartikelID = reader.GetInt32("BasisartikelID");
                    ao.optionenID = reader.GetInt32("OptionenID");
                    ao.position = reader.GetInt32("Position");
                    ao.bezeichnung = reader.GetString("aBezeichnung");
                    ao.bemerkung = reader.GetString("aBemerkung");
                    ao.stellen = reader.GetInt32("Stellen");
                    ao.warengruppeID = reader.GetNullsafeInt("WarengruppeID");
                    ao.herstellerID = reader.GetNullsafeInt("HerstellerID");
                    //Folgeoption
                    ao.folgeOptionID = reader.GetNullsafeInt("FolgeOptionenID");
                    //Nummer
                    string number = reader.GetString("aNummer");
                    ao.nummer = new LaufendeNummer(ao.dbConn, "aOptionsNr", "globaleoptionen", "aNummer", number);

                    liste.Add(index, ao);
                    index++;
                }
            }
            return liste;
        }

        #endregion
    }
}
