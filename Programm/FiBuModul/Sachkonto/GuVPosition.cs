using System;
using System.Collections;
using System.Data;
using DatabaseLibrary.Base;
using My = WindowsControlLibrary.Globalization.Sprachtools;

#nullable enable

namespace FiBuModul.Sachkonto
{
    /// <summary>
    /// Klasse für eine Gewinn-und-Verlust-Position.
    /// </summary>
    public class GuVPosition : IDatensatz, DatabaseLibrary.IDatabaseRow
    {
        /// <summary>
        /// Holds one row of guvpositionen. GruppeID1 to GruppeID5 place the row in a hierarchy up
        /// to five levels deep, where 0 marks an unused level.
        /// </summary>
        private DatabaseLibrary.DbConnection dbConn;
        private WindowsControlLibrary.Benutzerverwaltung.User user;
        private bool deleted = false;
        private bool isNew = false;
        private bool modified = false;
        private int gruppeID1;
        private int gruppeID2;
        private int gruppeID3;
        private int gruppeID4;
        private int gruppeID5;
        private decimal wert1;
        private decimal wert2;

        public int GuVPositionID;
        public decimal Betrag;
        public int Jahr;
        public int Periode;
        public int PeriodeID;
        public string? Bezeichnung;
        public string? dateBeginn, dateEnde;
        public string? GuVPos;
        public string? GuVZeile;

        /// <summary>
        /// Gibt an, ob die GuV-Position gelöscht wurde.
        /// </summary>
        public bool Deleted { get => deleted; set => deleted = value; }

        /// <summary>
        /// Gibt an, ob die GuV-Position neu ist.
        /// </summary>
        public bool IsNew { get => isNew; set => isNew = value; }

        /// <summary>
        /// Gibt an, ob die GuV-Position geändert wurde.
        /// </summary>
        public bool Modified { get => modified; set => modified = value; }

        /// <summary>
        /// Wert 1.
        /// </summary>
        public decimal Wert1 { get => wert1; set => wert1 = value; }
        /// <summary>
        /// Wert 2.
        /// </summary>
        public decimal Wert2 { get => wert2; set => wert2 = value; }

        /// <summary>	
        /// Property für die Gruppen 
        /// </summary>
        public int GruppeID1 { get => gruppeID1; set => gruppeID1 = value; }
        /// <summary>	
        /// Property für die Gruppen 
        /// </summary>
        public int GruppeID2 { get => gruppeID2; set => gruppeID2 = value; }
        /// <summary>	
        /// Property für die Gruppen 
        /// </summary>
        public int GruppeID3 { get => gruppeID3; set => gruppeID3 = value; }
        /// <summary>	
        /// Property für die Gruppen 
        /// </summary>
        public int GruppeID4 { get => gruppeID4; set => gruppeID4 = value; }
        /// <summary>	
        /// Property für die Gruppen 
        /// </summary>
        public int GruppeID5 { get => gruppeID5; set => gruppeID5 = value; }

        /// <summary>
        /// An untyped list that is never filled by the code shown here.
        /// </summary>
        public IList GuVPositionenList = new ArrayList();

        /// <summary>Neue GuVPosition anlegen.</summary>
        public GuVPosition(WindowsControlLibrary.Benutzerverwaltung.User User)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            isNew = true;
            modified = true;
            GuVPositionID = dbConn.InsertValues_ID("guvpositionen", new DatabaseLibrary.Parameter("fpBetrag", Betrag),
                new DatabaseLibrary.Parameter("aBezeichnung", Bezeichnung)
            );
        }
        /// <summary>GuVPosition laden.</summary>
        public GuVPosition(WindowsControlLibrary.Benutzerverwaltung.User User, int ID)
        {
            // Marks the object as neither new nor modified, so calling Discard on a loaded position
            // keeps its row.
            user = User;
            dbConn = user.Datenbankverbindung;
            isNew = false;
            modified = false;
            GuVPositionID = ID;
            // The ID is put into the SQL text directly. Being an int, it can only add digits.
            using (var r = dbConn.getResultReaderEx(
                $"SELECT * FROM guvpositionen" +
                $"	WHERE GuVPositionID={GuVPositionID}"))
            {
                // An unknown ID, including the -1 from GuVPositionLaden, ends here with an
                // ApplicationException.
                if (!r.Read()) { throw new ApplicationException(My.Translate("Die GuV - Position wurde nicht gefunden.")); }
                GuVZeile = r.GetString("aGuVZeile");
                GuVPos = r.GetNullsafeString("GuVPosition");
                Bezeichnung = r.GetString("aBezeichnung");
                // A NULL group column reads as 0, which WertErmitteln treats as the end of the
                // hierarchy.
                gruppeID1 = r.GetNullsafeInt("GruppeID1", 0);
                gruppeID2 = r.GetNullsafeInt("GruppeID2", 0);
                gruppeID3 = r.GetNullsafeInt("GruppeID3", 0);
                gruppeID4 = r.GetNullsafeInt("GruppeID4", 0);
                gruppeID5 = r.GetNullsafeInt("GruppeID5", 0);
                wert1 = r.GetDecimal("fpWert1");
                wert2 = r.GetDecimal("fpWert2");
            }
        }

        public int ID => GuVPositionID;

        /// <summary>
        /// An ApplicationException from the DELETE is swallowed and leaves deleted false. Other
        /// exception types still propagate.
        /// </summary>
        public void Delete()
        {
            try
            {
                dbConn.nonquery($"DELETE FROM guvpositionen WHERE GuVPositionID={this.ID}");
                deleted = true;
            }
            catch (ApplicationException) { deleted = false; }
        }

        public void Discard()
        {
            // isNew is cleared before Delete, so calling Discard again will not try to delete a
            // second time.
            if (isNew)
            {
                isNew = false;
                this.Delete();
            }
            modified = false;
        }

        /// <summary>
        /// Writes the values into the position's guvpositionen row, the one loaded or the one the
        /// new-position constructor inserted; afterwards Discard keeps the row.
        /// </summary>
        public void Save()
        {
            dbConn.UpdateValues("guvpositionen", "GuVPositionID=" + this.ID, new DatabaseLibrary.Parameter("fpBetrag", Betrag),
                new DatabaseLibrary.Parameter("aBezeichnung", Bezeichnung)
            );
            isNew = false;
        }

        public void SetModified() => modified = true;

        /// <summary>
        /// Errechnet den Wert dieser GuV - Position.
        /// </summary>
        public decimal WertErmitteln()
        {
            if (gruppeID2 == 0) { return Convert.ToDecimal(dbConn.getScalar($"SELECT IFNULL(SUM(fpWert1),0) FROM guvpositionen WHERE GruppeID1={gruppeID1}")); }
            if (gruppeID3 == 0) { return Convert.ToDecimal(dbConn.getScalar($"SELECT IFNULL(SUM(fpWert1),0) FROM guvpositionen WHERE GruppeID1={gruppeID1} AND GruppeID2={gruppeID2}")); }
            if (gruppeID4 == 0) { return Convert.ToDecimal(dbConn.getScalar($"SELECT IFNULL(SUM(fpWert1),0) FROM guvpositionen WHERE GruppeID1={gruppeID1} AND GruppeID2={gruppeID2} AND GruppeID3={gruppeID3}")); }
            if (gruppeID5 == 0) { return Convert.ToDecimal(dbConn.getScalar($"SELECT IFNULL(SUM(fpWert1),0) FROM guvpositionen WHERE GruppeID1={gruppeID1} AND GruppeID2={gruppeID2} AND GruppeID3={gruppeID3} AND GruppeID4={gruppeID4}")); }
            // Only when all five levels are set is the row a leaf, and it returns its own fpWert1.
            return this.wert1;
        }

        /// <summary>
        /// GuV-Position mit der angegebenen Nummer laden.
        /// </summary>
        public static GuVPosition GuVPositionLaden(WindowsControlLibrary.Benutzerverwaltung.User User, string Nummer)
        {
            // A parameter carries the line number, so any text is accepted. If no row matches, the
            // result is null, which is mapped to -1 so that the constructor throws "not found".
            object? oID = User.Datenbankverbindung.getScalar("SELECT GuVPositionID FROM guvpositionen WHERE aGuVZeile=@Nummer",
                new DatabaseLibrary.Parameter("@Nummer", Nummer));
            return new GuVPosition(User, oID == null ? -1 : Convert.ToInt32(oID));
        }
    }
}
