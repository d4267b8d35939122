/*
 * Holds one commission condition of a sales representative as a row of vertreterkonditionen and
 * keeps it in sync with the database. A new condition is inserted right away, at first with only
 * its VertreterID. Save then writes the edited fields, and Reject deletes the row again while it
 * is still new. An existing condition is read once by Load during construction. The three
 * ...Kondition methods sum the open vertreterbelege assigned to this condition, weighted by their
 * Anteil. Each of them stores its rounded total both in a public field and in the condition row.
 */
using System;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PersonalModul;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WaWi.Geschäftspartner.ProvisionsgruppenModul
{
    public class VertreterKonditionen : IDatabaseRow
    {
        /// <summary>
        /// Every query of this instance runs on this connection. It comes from the Vertreter or, in
        /// the User constructor, from the user's Datenbankverbindung.
        /// </summary>
        public readonly DbConnection dbConn = null;
        private int betreuerID1 = 0;
        private int betreuerID2 = 0;
        private int objektBisID = 0;
        private int objektVonID = 0;
        private int provisionsgruppenID = 0;
        private int userID1 = 0;
        private int userID2 = 0;
        private int vertreterID = 0;
        private int vertreterkonditionenID = 0;
        private Mitarbeiter betreuer1 = null;
        private Mitarbeiter betreuer2 = null;
        private User user = null;
        private KonditionenTyp konditionenTyp = null;
        private KonditionenVerknüpfungsTyp verknüpfungsTyp = null;
        private bool deleted = false;
        private bool isnew = false;
        private bool modified = false;
        private string objektBis;
        private string objektVon;
        /// <summary>
        /// Gesamtumsatz, Rohgewinn and Marge are filled by Load, recomputed by the matching
        /// ...Kondition methods, and written back by Save.
        /// </summary>
        public decimal Gesamtumsatz = decimal.Zero;
        public decimal Rohgewinn = decimal.Zero;
        public decimal Marge = decimal.Zero;
        /// <summary>
        /// The row is inserted immediately to obtain its ID, so even an object that is never saved
        /// leaves a row behind unless Reject or Delete is called. Kind defaults to Artikel and the
        /// link type to Und.
        /// </summary>
        public VertreterKonditionen(Vertreter Vertreter)
        {
            this.vertreterID = Vertreter.ID;
            this.dbConn = Vertreter.dbConn;
            konditionenTyp = KonditionenTyp.Artikel;
            verknüpfungsTyp = KonditionenVerknüpfungsTyp.Und;
            vertreterkonditionenID = dbConn.InsertValues_ID("vertreterkonditionen", new Parameter("VertreterID", vertreterID));
            isnew = true;
            modified = true;
        }

        /// <summary>
        /// Load overwrites vertreterID with the value stored in the row, so the Vertreter mainly
        /// supplies the connection.
        /// </summary>
        public VertreterKonditionen(Vertreter Vertreter, int VertreterkonditionenID)
        {
            this.vertreterID = Vertreter.ID;
            dbConn = Vertreter.dbConn;
            vertreterkonditionenID = VertreterkonditionenID;
            Load();
        }
        /// <summary>
        /// user is set only by this constructor, so User is null for instances made from a
        /// Vertreter. vertreterID comes from the loaded row.
        /// </summary>
        public VertreterKonditionen(User User, int VertreterkonditionenID)
        {
            this.user = User;
            dbConn = User.Datenbankverbindung;
            vertreterkonditionenID = VertreterkonditionenID;
            Load();
        }
        public KonditionenVerknüpfungsTyp VerknüpfungsTyp
        {
            get
            {
                return verknüpfungsTyp;
            }
            set
            {
                verknüpfungsTyp = value;
            }
        }
        public Mitarbeiter Betreuer
        {
            // The contact person is loaded lazily from betreuerID1. Failures are swallowed, so the
            // getter then returns null and tries again on the next access.
            get
            {
                if (betreuer1 == null && betreuerID1 != 0)
                {
                    try
                    {
                        betreuer1 = new Mitarbeiter(betreuerID1, false, true);
                    }
                    catch
                    {
                    }
                }
                return betreuer1;
            }
            set
            {
                // The setter keeps the ID in step with the object: assigning null stores 0, which
                // Load also returns for a missing value.
                betreuer1 = value;
                betreuerID1 = betreuer1 == null ? 0 : betreuer1.ID;
            }
        }
        public Mitarbeiter Betreuer2
        {
            get
            {
                // Unlike Betreuer, only positive IDs trigger a load here.
                if (betreuer2 == null && betreuerID2 > 0)
                {
                    try
                    {
                        betreuer2 = new Mitarbeiter(betreuerID2, false, true);
                    }
                    catch
                    {
                    }
                }
                return betreuer2;
            }
            set
            {
                betreuer2 = value;
                betreuerID2 = betreuer2 == null ? 0 : betreuer2.ID;
            }
        }
        public KonditionenTyp KonditionenTyp
        {
            get
            {
                return konditionenTyp;
            }
            set
            {
                konditionenTyp = value;
            }
        }
        public User User
        {
            get
            {
                return user;
            }
        }
        public bool Deleted
        {
            get
            {
                return deleted;
            }
        }
        public bool IsNew
        {
            get
            {
                return isnew;
            }
        }
        public bool Modified
        {
            get
            {
                return modified;
            }
            set
            {
                modified = value;
            }
        }

        #region IDatensatz Members
        public int ID => vertreterkonditionenID;

        public int ObjektVonID
        {
            get
            {
                return objektVonID;
            }
            set
            {
                objektVonID = value;
            }
        }

        public int ProvisionsgruppenID
        {
            get
            {
                return provisionsgruppenID;
            }
            set
            {
                provisionsgruppenID = value;
            }
        }

        public int UserID1
        {
            get
            {
                return userID1;
            }
            set
            {
                userID1 = value;
            }
        }

        public int UserID2
        {
            get
            {
                return userID2;
            }
            set
            {
                userID2 = value;
            }
        }

        public int VertreterID => vertreterID;

        public string ObjektBis
        {
            get
            {
                return objektBis;
            }
            set
            {
                objektBis = value;
            }
        }

        public string ObjektVon
        {
            get
            {
                return objektVon;
            }
            set
            {
                objektVon = value;
            }
        }

        /// <summary>
        /// Alle Belege zu dieser Kondition. DatenTable kann anschließend über Datenset mit aktualisierte Bezeichnungen verknüpft werden.
        /// </summary>
        public ZephirDataTable BelegeZurKondition(ZephirDate DateBerechnenAb, ZephirDate DateBerechnenBis)
        {
            
            // Selects the vouchers of this representative and this condition that are neither
            // booked nor closed, leaving out those whose eHerkunft is Direkt.
            string sql = "SELECT * FROM vertreterbelege WHERE\tVertreterID=" + vertreterID + " AND bVerbucht=0 AND bAbgeschlossen=0 AND VertreterkonditionID=" + vertreterkonditionenID + " and eHerkunft<>" + ZuweisungsHerkunft.Direkt.ID;
            ZephirDataTable dt = new ZephirDataTable(dbConn, sql);
            return dt;
        }
        #endregion
        /// <summary>
        /// Löscht die Kondition
        /// </summary>
        public void Delete()
        {
            // Only an ApplicationException from the delete is turned into a translated message,
            // with deleted left false. Other exception types pass through unchanged.
            try
            {
                dbConn.nonquery("DELETE FROM vertreterkonditionen WHERE VertreterkonditionID=" + vertreterkonditionenID);
                deleted = true;
            }
            catch (ApplicationException)
            {
                deleted = false;
                throw new ApplicationException(Sprachtools.Translate("Die Vertreterkondition kann nicht gelöscht werden."));
            }
        }

        /// <summary>
        /// Gibt den Gesammtumsatz der Kondition zurück (nach Anteil)
        /// </summary>
        public decimal GesamtumsatzKondition()
        {
            // Each voucher contributes its share of turnover: fpUmsatz 200 with Anteil 25 adds 200
            // * 25 / 100 = 50. Only unbooked and unclosed vouchers of this condition count,
            // whatever their eHerkunft.
            string gesamt = dbConn.gettext("SELECT SUM(fpUmsatz * Anteil / 100) FROM vertreterbelege WHERE VertreterID=" + vertreterID + " AND bVerbucht=0 AND bAbgeschlossen=0 AND VertreterkonditionID=" + vertreterkonditionenID);
            // A null result from gettext becomes zero. Otherwise the text is parsed and rounded to
            // two places, for example 123.456 becomes 123.46.
            Gesamtumsatz = (gesamt == null) ? decimal.Zero : Math.Round(decimal.Parse(gesamt), 2); 
            // The rounded total is written to the row at once, independent of Save.
            dbConn.UpdateValues("vertreterkonditionen", "VertreterkonditionID=" + vertreterkonditionenID, new Parameter("fpGesamtumsatz", Gesamtumsatz));
            return Gesamtumsatz;
        }

        /// <summary>
        /// Läd die Konditionseinstellungen aus der Datenbank 
        /// </summary>
        private void Load()
        {
            using (IDataReaderEx re = dbConn.getResultReaderEx("SELECT * FROM vertreterkonditionen WHERE VertreterkonditionID=" + vertreterkonditionenID))
            {
                // A missing row aborts the constructor with a translated message that includes the
                // requested ID.
                if (!re.Read())
                {
                    throw new ApplicationException(Sprachtools.Translate("Die Vertreterkondition Nr. \"{0}\" konnte nicht gefunden werden", vertreterkonditionenID));
                }
                konditionenTyp = KonditionenTyp.GetByID(re.GetInt32("eArt"));
                // ID columns are read with a default of 0, so a missing or NULL reference shows up
                // as 0 in the fields and properties.
                objektVonID = re.GetNullsafeInt("ObjektVonID", 0);
                objektBisID = re.GetNullsafeInt("ObjektBisID", 0);
                objektVon = re.GetString("aObjektVon");
                objektBis = re.GetString("aObjektBis");
                verknüpfungsTyp = KonditionenVerknüpfungsTyp.GetByID(re.GetInt32("eVerknuepfung"));
                ProvisionsgruppenID = re.GetNullsafeInt("ProvisionsgruppenID", 0);
                // The stored VertreterID replaces whatever the constructor set.
                vertreterID = re.GetNullsafeInt("VertreterID", 0);
                Gesamtumsatz = re.GetDecimal("fpGesamtumsatz");
                Rohgewinn = re.GetDecimal("fpRohgewinn");
                Marge = re.GetDecimal("fpMarge");
                betreuerID1 = re.GetNullsafeInt("BetreuerID1", 0);
                betreuerID2 = re.GetNullsafeInt("BetreuerID2", 0);
                userID1 = re.GetNullsafeInt("UserID1", 0);
                userID2 = re.GetNullsafeInt("UserID2", 0);
            }
        }

        /// <summary>
        /// Gibt den Margenanteil der Kondition zurück
        /// </summary>
        public decimal MargeKondition()
        {
            // Same weighting as GesamtumsatzKondition, applied to fpMarge: a voucher margin of 80
            // with Anteil 50 adds 40.
            string marge = dbConn.gettext("SELECT SUM(fpMarge * Anteil / 100) FROM vertreterbelege WHERE VertreterID=" + vertreterID + " AND bVerbucht=0 AND bAbgeschlossen=0 AND vertreterkonditionID=" + vertreterkonditionenID);
            Marge = (marge == null) ? decimal.Zero : Math.Round(decimal.Parse(marge), 2);
            dbConn.UpdateValues("vertreterkonditionen", "VertreterkonditionID=" + vertreterkonditionenID, new Parameter("fpMarge", Marge));
            return Marge;
        }

        /// <summary>
        /// A condition that was inserted but never saved is removed from the database. For an
        /// existing condition only the modified flag is cleared, and unsaved field changes stay in
        /// memory.
        /// </summary>
        public void Reject()
        {
            if (isnew)
                Delete();

            modified = false;
        }

        /// <summary>
        /// Gibt den Rohgewinnanteil der Kondition zurück
        /// </summary>
        public decimal RohgewinnKondition()
        {
            // Same weighting again, applied to fpRohgewinn. The result is rounded to two places
            // and stored in fpRohgewinn.
            string rogew = dbConn.gettext("SELECT SUM(fpRohgewinn * Anteil / 100) FROM vertreterbelege WHERE VertreterID=" + vertreterID + " AND bVerbucht=0 AND bAbgeschlossen=0 AND vertreterkonditionID=" + vertreterkonditionenID);
            Rohgewinn = (rogew == null) ? decimal.Zero : Math.Round(decimal.Parse(rogew), 2);
            dbConn.UpdateValues("vertreterkonditionen", "VertreterkonditionID=" + vertreterkonditionenID, new Parameter("fpRohgewinn", Rohgewinn));
            return Rohgewinn;
        }
        public void Save()
        {
            try
            {
                // Writes every editable column, including the three totals, in one update. ID
                // fields go through NullsafeInt, the counterpart of the 0 default used in Load.
                dbConn.UpdateValues("vertreterkonditionen", "VertreterkonditionID=" + vertreterkonditionenID, new Parameter("eArt", konditionenTyp), new Parameter("ObjektVonID", DbConnection.NullsafeInt(objektVonID)), new Parameter("ObjektBisID", DbConnection.NullsafeInt(objektBisID)), new Parameter("BetreuerID1", DbConnection.NullsafeInt(betreuerID1)), new Parameter("BetreuerID2", DbConnection.NullsafeInt(betreuerID2)), new Parameter("UserID1", DbConnection.NullsafeInt(userID1)), new Parameter("UserID2", DbConnection.NullsafeInt(userID2)), new Parameter("aObjektVon", objektVon), new Parameter("aObjektBis", objektBis), new Parameter("eVerknuepfung", verknüpfungsTyp), new Parameter("ProvisionsgruppenID", DbConnection.NullsafeInt(ProvisionsgruppenID)), new Parameter("fpGesamtumsatz", Gesamtumsatz), new Parameter("fpRohgewinn", Rohgewinn), new Parameter("fpMarge", Marge));
                // The flags are cleared only after the update succeeded, so a failed save leaves
                // the condition marked new and modified.
                modified = false;
                isnew = false;
            }
            catch (ApplicationException)
            {
                // An ApplicationException from the update is replaced by a general translated
                // message, and other exception types propagate unchanged.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern aufgetreten"));
            }
        }
        public void SetModified()
        {
            modified = true;
        }
    }
}
