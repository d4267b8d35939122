/*
 * Holds one calculated commission entry of a sales representative as a row of vertreterprovision.
 * A new entry is inserted immediately with only its VertreterID. Save then writes all fields, and
 * Discard deletes the row while it is still new. An existing entry is read by Load in two of the
 * constructors. Two narrower save methods update only the closing data or the booked flag, so a
 * later full Save overwrites the columns they wrote with the in-memory values.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WaWi.Geschäftspartner.ProvisionsgruppenModul
{
    public class VertreterProvision : IDatensatz, IDatabaseRow
    {
        /// <summary>
        /// Every statement of this instance runs on this connection, taken either from the user or
        /// from the representative.
        /// </summary>
        public readonly DbConnection dbConn;

        private User user = null;

        private ProvisionBasis provisionBasis;
        public ZephirDate dateBerechnung;
        private bool abgeschlossen;
        private bool isnew;
        private bool deleted;
        private bool modified;
        private bool verbucht;

        /// <summary>
        /// Berechnungsbetrag
        /// </summary>
        private decimal umsroh;

        private Int32 provisionberechnungperiodeID = 0;

        private Int32 vertreterID = 0;

        private Int32 vertreterprovisionID;

        private string progruppe;

        private string provisionsart;

        private decimal provBis = 0.00m;

        private decimal provision = 0.00m;
        private decimal provVon = 0.00m;
        private decimal provproz = 0.00m;
        #region Constructors
        /// <summary>
        /// The connection comes from Vertreter.User.Datenbankverbindung, unlike the constructor
        /// with an ID, which takes Vertreter.dbConn. The row exists as soon as this constructor
        /// returns, so an unsaved entry has to be removed through Discard.
        /// </summary>
        public VertreterProvision(Vertreter Vertreter)
        {
            try
            {
                user = Vertreter.User;
                dbConn = user.Datenbankverbindung;
                vertreterID = Vertreter.ID;
                vertreterprovisionID = dbConn.InsertValues_ID("vertreterprovision", new Parameter("VertreterID", Vertreter.ID));
                isnew = true;
                modified = true;
            }
            catch (ApplicationException a)
            {
                throw a;
            }
        }
        /// <summary>
        /// Läd eine Vertreterprovision mit neuem dbConn
        /// </summary>
        public VertreterProvision(User User, int VertreterprovisionID)
        {
            try
            {
                user = User;
                dbConn = User.Datenbankverbindung;
                vertreterprovisionID = VertreterprovisionID;
                Load();
            }
            catch (ApplicationException a)
            {
                throw a;
            }
        }


        /// <summary>
        /// Läd eine VErtreterprovision mit dbConn vom Vertreter
        /// </summary>
        public VertreterProvision(Vertreter Vertreter, int VertreterprovisionID)
        {
            // Load replaces vertreterID with the stored value, and user stays null for instances
            // built this way.
            try
            {
                vertreterID = Vertreter.ID;
                dbConn = Vertreter.dbConn;
                vertreterprovisionID = VertreterprovisionID;
                Load();
            }
            catch (ApplicationException a)
            {
                throw a;
            }
        }

        #endregion
        #region Properties
        public ProvisionBasis ProvisionBasis
        {
            get
            {
                return provisionBasis;
            }
            set
            {
                provisionBasis = value;
            }
        }
        public bool Abgeschlossen
        {
            get
            {
                return abgeschlossen;
            }
            set
            {
                abgeschlossen = value;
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
        public bool Verbucht
        {
            get
            {
                return verbucht;
            }
            set
            {
                verbucht = value;
            }
        }

        public decimal ProvBis
        {
            get
            {
                return provBis;
            }
            set
            {
                provBis = value;
            }
        }

        public decimal Provision
        {
            get
            {
                return provision;
            }
            set
            {
                provision = value;
            }
        }

        public decimal ProvVon
        {
            get
            {
                return provVon;
            }
            set
            {
                provVon = value;
            }
        }

        public decimal Provproz
        {
            get
            {
                return provproz;
            }
            set
            {
                provproz = value;
            }
        }
        /// <summary>
        /// Umsatz/Basiswert auf welches die Provision berechnet wird
        /// </summary>
        public decimal Umsroh
        {
            get
            {
                return umsroh;
            }
            set
            {
                umsroh = value;
            }
        }
        #endregion
        #region IDatensatz Members
        /// <summary>
        /// The setter changes which row Save, Save_Abschluss, Save_verbucht and Delete address, and
        /// Load also resets it from the row it reads.
        /// </summary>
        public int ID
        {
            get
            {
                return vertreterprovisionID;
            }
            set
            {
                vertreterprovisionID = value;
            }
        }

        public Int32 ProvisionberechnungperiodeID
        {
            get
            {
                return provisionberechnungperiodeID;
            }
            set
            {
                provisionberechnungperiodeID = value;
            }
        }

        /// <summary>
        /// Write-only: the value is used only by Save, which stores it as VertreterID.
        /// </summary>
        public int VertreterID
        {
            set
            {
                vertreterID = value;
            }
        }

        public string Progruppe
        {
            get
            {
                return progruppe;
            }
            set
            {
                progruppe = value;
            }
        }

        public string Provisionsart
        {
            get
            {
                return provisionsart;
            }
            set
            {
                provisionsart = value;
            }
        }
        #endregion
        /// <summary>
        /// Löscht den Datensatz
        /// </summary>
        public void Delete()
        {
            // Sets deleted without checking whether a row was actually removed.
            dbConn.nonquery("DELETE FROM vertreterprovision WHERE VertreterprovisionID=" + vertreterprovisionID);
            deleted = true;
        }


        #region Methods

        /// <summary>
        /// Läd Vertreterprovision mit ID
        /// </summary>
        private void Load()
        {
            try
            {
                using (IDataReaderEx re = dbConn.getResultReaderEx("SELECT * FROM vertreterprovision WHERE VertreterprovisionID=" + vertreterprovisionID))
                {
                    // A missing row makes the constructor fail with a translated message.
                    if (!re.Read())
                    {
                        throw new ApplicationException(Sprachtools.Translate("Die Vertreterprovision konnte nicht gefunden werden!"));
                    }
                    vertreterprovisionID = re.GetNullsafeInt("vertreterprovisionID", 0);
                    vertreterID = re.GetNullsafeInt("vertreterID", 0);
                    // This goes through the Provision property, which only assigns the field.
                    Provision = re.GetDecimal("fpprovision");
                    umsroh = re.GetDecimal("fpBerechnungsbetrag");
                    progruppe = re.GetString("aProGruppe");
                    provisionsart = re.GetString("aProvisionArt");
                    provproz = re.GetDecimal("fpprovproz");
                    provVon = re.GetDecimal("fpBetragvon");
                    provBis = re.GetDecimal("fpBetragbis");
                    verbucht = re.GetBoolean("bVerbucht");
                    provisionBasis = ProvisionBasis.GetByID(re.GetInt32("eProvisionBasis"));
                    // The date is read from datebuchung, the column that Save fills with
                    // dateBerechnung.
                    dateBerechnung = re.GetZephirDate("datebuchung");
                    abgeschlossen = re.GetBoolean("bAbgeschlossen");
                    // A missing period reference is read as 0.
                    provisionberechnungperiodeID = re.GetNullsafeInt("provisionberechnungperiodeID", 0);
                }
            }
            catch (ApplicationException a)
            {
                throw a;
            }
        }
        /// <summary>
        /// Verwirft Änderungen
        /// </summary>
        public void Discard()
        {
            // Only an entry that has not yet been saved is deleted. For a loaded entry, Discard
            // clears the flag and leaves the in-memory values unchanged.
            if (isnew)
            {
                Delete();
            }
            modified = false;
        }
        public void SetModified()
        {
            modified = true;
        }
        /// <summary>
        /// Speichert die Daten ab
        /// </summary>
        public void Save()
        {
            try
            {
                // Writes every column in one update, including bVerbucht and bAbgeschlossen from
                // the current properties, so it can undo what Save_verbucht stored if verbucht is
                // still false. ID values go through NullsafeInt.
                dbConn.UpdateValues("vertreterprovision", "VertreterprovisionID=" + vertreterprovisionID, new Parameter("VertreterID", DbConnection.NullsafeInt(vertreterID)), new Parameter("aProgruppe", progruppe), new Parameter("aProvisionArt", provisionsart), new Parameter("bAbgeschlossen", abgeschlossen), new Parameter("eProvisionBasis", provisionBasis), new Parameter("ProvisionberechnungperiodeID", DbConnection.NullsafeInt(provisionberechnungperiodeID)), new Parameter("bVerbucht", verbucht), new Parameter("fpProvision", provision), new Parameter("fpBerechnungsbetrag", umsroh), new Parameter("fpProvProz", provproz), new Parameter("fpBetragbis", provBis), new Parameter("fpBetragvon", provVon), new Parameter("dateBuchung", dateBerechnung));
                // The flags are cleared only when the update succeeds, and any exception reaches
                // the caller.
                modified = false;
                isnew = false;
            }
            catch (Exception e)
            {
                throw (e);
            }
        }

        /// <summary>
        /// Speichert Daten nach der Provisionabrechnung ab
        /// </summary>
        public void Save_Abschluss()
        {

            // Updates only the closed flag and the calculation period. Other changed fields stay
            // in memory, and modified and isnew are left as they are.
            dbConn.UpdateValues("vertreterprovision", "VertreterprovisionID=" + vertreterprovisionID, new Parameter("bAbgeschlossen", abgeschlossen), new Parameter("ProvisionberechnungperiodeID", DbConnection.NullsafeInt(provisionberechnungperiodeID)));
        }
        /// <summary>
        /// Speichert nur dass die Provision verbucht wurde
        /// </summary>
        public void Save_verbucht()
        {
            // Always stores true regardless of the Verbucht property, which is not read here but
            // is set to true afterwards.
            dbConn.UpdateValues("vertreterprovision", "VertreterprovisionID=" + vertreterprovisionID, new Parameter("bVerbucht", true));
            verbucht = true;
        }

        #endregion
    }
}
