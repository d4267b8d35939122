/*
 * Loads one dunning level, a row of the mahnstufe table found by its number. When that number is
 * missing, it creates the level and every missing lower one, copying fee, grace days, last-level
 * flag and both multilingual texts from the level below. The MahnText and MahnstufenText
 * properties load the two texts lazily from their stored IDs. Callers change values through the
 * properties and then call Save, which stores the texts first and updates the row by its ID.
 * Reject instead deletes the row and its texts, but only if the constructor created them.
 */
using System;
using System.Data;

using DatabaseLibrary;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using Tools;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary.Base;



namespace FiBuModul.FiBuEinrichtung
{
	/// <summary>
	/// Zusammenfassung für MahnStufe.
	/// </summary>
	public class MahnStufe
	{
		/// <summary>
		/// Filled on first access by the MahnText getter from mahnTextID (mahnstufenText likewise
		/// from mahnStufenTextID); stays null while the ID is not valid.
		/// </summary>
		WindowsControlLibrary.SpecialControls.MehrsprachenText mahnText = null;
		WindowsControlLibrary.SpecialControls.MehrsprachenText mahnstufenText = null;

		User user = null;
		DbConnection dbConn = null;
        /// <summary>
        /// True when the constructor went the creation path; Reject deletes only in that case, and
        /// Save clears it.
        /// </summary>
        bool isnew;
        bool maxMahnStufe;
        bool modified;
        decimal gebühr = decimal.Zero;
        decimal zinssatz = decimal.Zero;
        int kulanztage = 0;
        int mahnStufeID = 0;
        int mahnStufeNr = 0;
        int mahnTextID = 0;
        int mahnStufenTextID = 0;

        public const int Maxmahnstufe = 100;
		public const string defaultSprache = "Deutsch";

		/// <summary>
		/// Sets only the user; dbConn stays null here, and MaxVorhandeneMahnSt, Save and Reject all
		/// use dbConn, which only the other constructor assigns.
		/// </summary>
		public MahnStufe(User User)
		{
			user = User;
		}

		/// <summary>
		/// Either reads the row with this number or, if there is none, inserts it and any missing
		/// lower levels; afterwards the fields describe the requested level in both cases.
		/// </summary>
		public MahnStufe(User User, int MahnStNr)
		{
			user = User;
            dbConn = User.Datenbankverbindung;
            this.MahnStufeNr = MahnStNr;

            string sql = "SELECT * FROM mahnstufe WHERE Nummer=" + this.MahnStufeNr.ToString();

            using (DataReaderEx dReader = dbConn.getResultReaderEx(sql))
            {
                if (dReader.Read())
                {
                    kulanztage = dReader.GetInt32("Kulanztage");
                    maxMahnStufe = dReader.GetBoolean("bMaxMahnStufe");
                    mahnStufeID = dReader.GetInt32("MahnStufeID");
                    mahnStufenTextID = dReader.GetNullsafeInt("MahnstufentextID", 0);
                    mahnTextID = dReader.GetNullsafeInt("MahnTextID", 0);
                    zinssatz = dReader.GetDecimal("fpZinssatz");
                    gebühr = dReader.GetDecimal("fpGebuehr");

                    // The reader is closed before any further database call in this branch.
                    dReader.Close();

                    // The stored rate is zeroed in memory for levels below the configured interest
                    // level. For example, with ZinsenMahnStufe 2, levels 0 and 1 report Zinssatz 0
                    // whatever the row holds, and a later Save writes that 0 back.
                    if (MahnStNr < FiBuParameter.GetFibuParameter(User, false).ZinsenMahnStufe) zinssatz = 0m;
                    isnew = false;
                }
                else
                {
                    dReader.Close();

                    // -1 for an empty table, so the loop then starts by creating level 0.
                    int maxmahnst = this.MaxVorhandeneMahnSt;
                    FiBuParameter fibuParameter = FiBuParameter.GetFibuParameter(user);

                    // Each pass inserts level maxmahnst + 1 until the requested number exists.
                    // With levels 0 to 2 stored and 4 requested, it inserts 3 (copied from 2) and
                    // then 4 (copied from the freshly inserted 3). The fields are overwritten on
                    // every pass, so at the end this object holds the values and ID of the
                    // requested level. If the number is missing but not above the highest stored
                    // one, nothing is inserted.
                    for (; maxmahnst < this.MahnStufeNr; maxmahnst++)
                    {
                        int nummer = maxmahnst + 1; 
                        if (nummer > 0)
                        {
                            // Loads the level just below by recursion; that level exists because
                            // it was either already stored or inserted by the previous pass.
                            MahnStufe prev = new MahnStufe(User, maxmahnst);

                            this.Gebühr = prev.Gebühr;
                            this.Kulanztage = prev.Kulanztage;
                            this.MaxMahnStufe = prev.MaxMahnStufe;

                            // New text objects are built from the previous level's texts and are
                            // saved below before their IDs go into the new row.
                            this.MahnText = new WindowsControlLibrary.SpecialControls.MehrsprachenText(prev.MahnText);
                            this.MahnstufenText = new WindowsControlLibrary.SpecialControls.MehrsprachenText(prev.MahnstufenText);

                            // Levels from the configured interest level upward get the configured
                            // rate, lower ones 0.
                            this.Zinssatz = nummer >= fibuParameter.ZinsenMahnStufe ? fibuParameter.Zinssatz : 0m;
                        }
                        else
                        {
                            // Reached only for level 0 on an empty table; fee, rate, grace days
                            // and the flag keep their zero or false defaults.
                            this.MahnText = new WindowsControlLibrary.SpecialControls.MehrsprachenText(true);
                            this.MahnstufenText = new WindowsControlLibrary.SpecialControls.MehrsprachenText(true);
                        }

                        // Saved before the insert because the row stores the texts' IDs.
                        MahnText.Save();
                        MahnstufenText.Save();

                        // A fresh key is taken for every inserted level, so mahnStufeID ends as
                        // the key of the last row, which is the requested level.
                        mahnStufeID = dbConn.NextAvailableID("Mahnstufe", "MahnStufeID");
                        dbConn.InsertValues("mahnstufe",
                            new Parameter("MahnStufeID", mahnStufeID),
                            new Parameter("Nummer", nummer),
                            new Parameter("fpGebuehr", gebühr),
                            new Parameter("fpZinssatz", zinssatz),
                            new Parameter("Kulanztage", kulanztage),
                            new Parameter("bMaxMahnStufe", maxMahnStufe),
                            new Parameter("MahnstufentextID", DbConnection.NullsafeInt(mahnstufenText.ID)),
                            new Parameter("MahnTextID", DbConnection.NullsafeInt(mahnText.ID)));
                    }
                    isnew = true;
                }
            }
        }


        /// <summary>
        /// Der einlendende Text
        /// </summary>
        public WindowsControlLibrary.SpecialControls.MehrsprachenText MahnText
        {
            // Loads the text once from mahnTextID and caches it; a value set through the setter is
            // returned as is and replaces any loaded one.
            get
            {
                if (this.mahnText == null && DatensatzToolkit.IsValidID(mahnTextID))
                    this.mahnText = new WindowsControlLibrary.SpecialControls.MehrsprachenText(mahnTextID);
                return this.mahnText;
            }
            set { this.mahnText = value; }
        }


        /// <summary>
        /// Der eigentliche Mahntext
        /// </summary>
        public WindowsControlLibrary.SpecialControls.MehrsprachenText MahnstufenText
        {
            get
            {
                if (this.mahnstufenText == null && DatensatzToolkit.IsValidID(mahnStufenTextID))
                    this.mahnstufenText = new WindowsControlLibrary.SpecialControls.MehrsprachenText(mahnStufenTextID);
                return this.mahnstufenText;
            }
            set { this.mahnstufenText = value; }
        }


        /// <summary>
        /// Beschreibt, ob Änderungen an der Mahhstufe vorgenommen wurden
        /// </summary>
        public bool Modified
        {
            get { return this.modified; }
        }


        /// <summary>
        /// Die Gebühr, die bei dieser Mahnstufe anfällt
        /// </summary>
        public decimal Gebühr
        {
            get { return this.gebühr; }
            set { this.gebühr = value; }
        }


        /// <summary>
        /// Der Zinssatz, der bei dieser Mahnstufe anfällt
        /// </summary>
        public decimal Zinssatz
        {
            get { return this.zinssatz; }
            set { this.zinssatz = value; }
        }


        /// <summary>
        /// Die Kulanztage, die nach Fälligkeit gewährt werden
        /// </summary>
        public int Kulanztage
        {
            get { return this.kulanztage; }
            set { this.kulanztage = value; }
        }


        /// <summary>
        /// Beschreibt, ob diese Mahnstufe die letzte Mahnstufe ist (also nach Mahnstufe sollte man liegen lassen)
        /// </summary>
        public bool MaxMahnStufe
        {
            get { return this.maxMahnStufe; }
            set { this.maxMahnStufe = value; }
        }


        /// <summary>
        /// Die DatenbankID der Mahnstufe
        /// </summary>
        public int MahnStufeID
        {
            get { return this.mahnStufeID; }
            set { this.mahnStufeID = value; }
        }


        /// <summary>
        /// Die Nummer der Mahnstufe
        /// </summary>
        public int MahnStufeNr
        {
            get { return this.mahnStufeNr; }
            set { this.mahnStufeNr = value; }
        }


        /// <summary>
        /// Die Höhste in der Datenbank erfasste Mahnstufe
        /// </summary>
        public int MaxVorhandeneMahnSt
        {
            get
            {
                // MAX over an empty table yields a database null rather than a .NET null; the
                // check below catches both.
                string sql = "SELECT MAX(Nummer) FROM mahnstufe";
                object res = dbConn.getScalar(sql);

                if (res != null && res != DBNull.Value)
                    return Convert.ToInt32(res);

                return -1;
            }
        }


        public void Delete()
        {
        }


        /// <summary>
        /// Vernichtet die neue Mahstufe
        /// </summary>
        private void DeleteNew()
        {
            // Removes this row by MahnStufeID and, for both texts, their textzuordnung and
            // sprachtext rows keyed by the text ID. Lower levels inserted by the same constructor
            // call are not touched.
            dbConn.nonquery("DELETE FROM mahnstufe WHERE MahnStufeID=" + this.MahnStufeID.ToString());
            dbConn.nonquery("DELETE FROM textzuordnung WHERE TextZuordnungID=" + this.MahnText.ID.ToString());
            dbConn.nonquery("DELETE FROM sprachtext WHERE TexteID=" + this.MahnText.ID.ToString());

            dbConn.nonquery("DELETE FROM textzuordnung WHERE TextZuordnungID=" + this.MahnstufenText.ID.ToString());
            dbConn.nonquery("DELETE FROM sprachtext WHERE TexteID=" + this.MahnstufenText.ID.ToString());
        }


        /// <summary>
        /// Alle Änderungen verwerfen
        /// </summary>
        public void Reject()
        {
            // Does nothing for a level that was loaded or has already been saved.
            if (isnew)
                DeleteNew();
        }

        /// <summary>
        /// Änderungen speichern
        /// </summary>
        public void Save()
        {
            // Nummer and MahnStufeID are not written; only fee, rate, grace days, flag and the
            // text IDs change.
            ParameterArray parameters = new ParameterArray(
                    new Parameter("fpGebuehr", this.Gebühr),
                    new Parameter("fpZinssatz", this.Zinssatz),
                    new Parameter("Kulanztage", this.Kulanztage),
                    new Parameter("bMaxMahnstufe", this.MaxMahnStufe)
                    );

            // Going through the getter loads a text that is not yet loaded, so it is saved as
            // well. A null text leaves its ID column unchanged.
            if (MahnText != null)
            {
                this.MahnText.Save();
                parameters.Add(new Parameter("MahnTextID", DbConnection.NullsafeInt(this.mahnText.ID)));
            }

            if (this.MahnstufenText != null)
            {
                this.MahnstufenText.Save();
                parameters.Add(new Parameter("MahnstufentextID", DbConnection.NullsafeInt(this.mahnstufenText.ID)));
            }

            dbConn.UpdateValues("mahnstufe", "MahnStufeID=" + this.mahnStufeID.ToString(), parameters.ToArray());
            // From here on Reject no longer deletes the row.
            isnew = false;
        }

        /// <summary>
        /// Modified is set only here, and Save neither reads nor resets it.
        /// </summary>
        public void SetModified()
        {
            this.modified = true;
        }
	}
}
