/*
 * Holds one row of the kundenzuschuesse table: planned and granted subsidies per category, each as
 * an amount and a percentage, in public decimal fields that callers read and set directly. The
 * parameterless constructor starts a new record. The int constructor loads an existing one at
 * once. Save then inserts or updates, depending on which constructor created the object. Both
 * constructors take the connection from the current user, so a user must be current before
 * construction. A separate static helper sums the category amounts into a yearly total.
 */
using System;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WaWi.Geschäftspartner
{
    public class KundenZuschüsse
    {
        /// <summary>
        /// Connection of the user who was current at construction; every load and write of this
        /// object goes through it.
        /// </summary>
        private DatabaseLibrary.DbConnection dbConn;
        private WindowsControlLibrary.Benutzerverwaltung.User user;
        /// <summary>
        /// Primary key kundenzuschussID. It stays 0 for a new object until Save stores the key
        /// returned by the insert.
        /// </summary>
        private int id;

        /// <summary>
        /// Chooses between insert and update in Save. Only the parameterless constructor sets it
        /// true; the loading constructor leaves it at its default, false.
        /// </summary>
        private bool isNew;

        /// <summary>
        /// Planned (Gepl) and granted (Gew) values per category, each as a percentage and an
        /// amount, mapped one to one onto the fp columns by Load and Save. Nothing in this class
        /// derives the amounts from the percentages or keeps the Gesamt fields in step with the
        /// others.
        /// </summary>
        public decimal ZuschussGeplantJahrProzent;
        public decimal ZuschussGeplantJahr;
        public decimal ZuschussGeplantQuartalProzent;
        public decimal ZuschussGeplantQuartal;
        public decimal ZuschussGeplantKooperationProzent;
        public decimal ZuschussGeplantKooperation;
        public decimal ZuschussGeplantWerbekostenProzent;
        public decimal ZuschussGeplantWerbekosten;
        public decimal ZuschussGeplantSonstige1Prozent;
        public decimal ZuschussGeplantSonstige1;
        public decimal ZuschussGeplantSonstige2Prozent;
        public decimal ZuschussGeplantSonstige2;
        public decimal ZuschussGeplantSkontiProzent;
        public decimal ZuschussGeplantSkonti;
        public decimal ZuschussGeplantGesamtProzent;
        public decimal ZuschussGeplantGesamt;
        public decimal ZuschussGewährtJahrProzent;
        public decimal ZuschussGewährtJahr;
        public decimal ZuschussGewährtQuartalProzent;
        public decimal ZuschussGewährtQuartal;
        public decimal ZuschussGewährtKooperationProzent;
        public decimal ZuschussGewährtKooperation;
        public decimal ZuschussGewährtWerbekostenProzent;
        public decimal ZuschussGewährtWerbekosten;
        public decimal ZuschussGewährtSonstige1Prozent;
        public decimal ZuschussGewährtSonstige1;
        public decimal ZuschussGewährtSonstige2Prozent;
        public decimal ZuschussGewährtSonstige2;
        public decimal ZuschussGewährtSkontiProzent;
        public decimal ZuschussGewährtSkonti;
        public decimal ZuschussGewährtGesamtProzent;
        public decimal ZuschussGewährtGesamt;

        public int ID
        {
            get { return id; }
        }

        /// <summary>
        /// Starts an unsaved record with every value at zero; nothing is written until Save.
        /// </summary>
        public KundenZuschüsse()
        {
            user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            dbConn = user.Datenbankverbindung;

            isNew = true;
        }

        /// <summary>
        /// Loads the record with the given key immediately. Load throws if the record is missing,
        /// so a constructed object always holds database values.
        /// </summary>
        public KundenZuschüsse(int id)
        {
            user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            dbConn = user.Datenbankverbindung;

            this.id = id;
            Load();
        }

        /// <summary>
        /// Reads every subsidy column of one row into the public fields.
        /// </summary>
        private void Load()
        {
            // The join with kunden means a row is only found while some customer row carries this
            // kundenzuschussID; a subsidy row with no customer counts as not found. For id 42 the
            // condition reads z.kundenzuschussID=42 AND k.kundenzuschussID=z.kundenzuschussID, and
            // only the first matching row is read.
            String query = "SELECT z.* FROM kundenzuschuesse z, kunden k WHERE z.kundenzuschussID=" + id.ToString() + " AND k.kundenzuschussID=z.kundenzuschussID";

            using (IDataReaderEx reader = dbConn.getResultReaderEx(query))
            {
                // With no row, a translated error is raised instead of leaving the fields at zero.
                if (!reader.Read())
                {
                    throw new ApplicationException(Sprachtools.Translate("Die Zuschüsse wurden nicht gefunden."));
                }

                // Each column value is turned into text with ToString and parsed with
                // Decimal.Parse, both under the current culture. A NULL column gives an empty
                // string, which Decimal.Parse rejects with a FormatException.
                ZuschussGeplantJahrProzent = Decimal.Parse(reader["fpZuschussGeplJahrProz"].ToString());
                ZuschussGeplantJahr = Decimal.Parse(reader["fpZuschussGeplJahr"].ToString());
                ZuschussGeplantQuartalProzent = Decimal.Parse(reader["fpZuschussGeplQuartalProz"].ToString());
                ZuschussGeplantQuartal = Decimal.Parse(reader["fpZuschussGeplQuartal"].ToString());
                ZuschussGeplantKooperationProzent = Decimal.Parse(reader["fpZuschussGeplKooperationProz"].ToString());
                ZuschussGeplantKooperation = Decimal.Parse(reader["fpZuschussGeplKooperation"].ToString());
                ZuschussGeplantWerbekostenProzent = Decimal.Parse(reader["fpZuschussGeplWerbekostenProz"].ToString());
                ZuschussGeplantWerbekosten = Decimal.Parse(reader["fpZuschussGeplWerbekosten"].ToString());
                ZuschussGeplantSonstige1Prozent = Decimal.Parse(reader["fpZuschussGeplSonstige1Proz"].ToString());
                ZuschussGeplantSonstige1 = Decimal.Parse(reader["fpZuschussGeplSonstige1"].ToString());
                ZuschussGeplantSonstige2Prozent = Decimal.Parse(reader["fpZuschussGeplSonstige2Proz"].ToString());
                ZuschussGeplantSonstige2 = Decimal.Parse(reader["fpZuschussGeplSonstige2"].ToString());
                ZuschussGeplantSkontiProzent = Decimal.Parse(reader["fpZuschussGeplSkontiProz"].ToString());
                ZuschussGeplantSkonti = Decimal.Parse(reader["fpZuschussGeplSkonti"].ToString());
                ZuschussGeplantGesamtProzent = Decimal.Parse(reader["fpZuschussGeplGesamtProz"].ToString());
                ZuschussGeplantGesamt = Decimal.Parse(reader["fpZuschussGeplGesamt"].ToString());

                // Granted values use the same conversion as the planned ones.
                ZuschussGewährtJahrProzent = Decimal.Parse(reader["fpZuschussGewJahrProz"].ToString());
                ZuschussGewährtJahr = Decimal.Parse(reader["fpZuschussGewJahr"].ToString());
                ZuschussGewährtQuartalProzent = Decimal.Parse(reader["fpZuschussGewQuartalProz"].ToString());
                ZuschussGewährtQuartal = Decimal.Parse(reader["fpZuschussGewQuartal"].ToString());
                ZuschussGewährtKooperationProzent = Decimal.Parse(reader["fpZuschussGewKooperationProz"].ToString());
                ZuschussGewährtKooperation = Decimal.Parse(reader["fpZuschussGewKooperation"].ToString());
                ZuschussGewährtWerbekostenProzent = Decimal.Parse(reader["fpZuschussGewWerbekostenProz"].ToString());
                ZuschussGewährtWerbekosten = Decimal.Parse(reader["fpZuschussGewWerbekosten"].ToString());
                ZuschussGewährtSonstige1Prozent = Decimal.Parse(reader["fpZuschussGewSonstige1Proz"].ToString());
                ZuschussGewährtSonstige1 = Decimal.Parse(reader["fpZuschussGewSonstige1"].ToString());
                ZuschussGewährtSonstige2Prozent = Decimal.Parse(reader["fpZuschussGewSonstige2Proz"].ToString());
                ZuschussGewährtSonstige2 = Decimal.Parse(reader["fpZuschussGewSonstige2"].ToString());
                ZuschussGewährtSkontiProzent = Decimal.Parse(reader["fpZuschussGewSkontiProz"].ToString());
                ZuschussGewährtSkonti = Decimal.Parse(reader["fpZuschussGewSkonti"].ToString());
                ZuschussGewährtGesamtProzent = Decimal.Parse(reader["fpZuschussGewGesamtProz"].ToString());
                ZuschussGewährtGesamt = Decimal.Parse(reader["fpZuschussGewGesamt"].ToString());
            }
        }

        /// <summary>
        /// Writes all 32 fields as named parameters whose names match the columns that Load reads.
        /// </summary>
        public void Save()
        {
            DatabaseLibrary.Parameter[] parameters = {
                                                        new Parameter("fpZuschussGeplJahrProz", ZuschussGeplantJahrProzent),
                                                        new Parameter("fpZuschussGeplJahr", ZuschussGeplantJahr),
                                                        new Parameter("fpZuschussGeplQuartalProz", ZuschussGeplantQuartalProzent),
                                                        new Parameter("fpZuschussGeplQuartal", ZuschussGeplantQuartal),
                                                        new Parameter("fpZuschussGeplKooperationProz", ZuschussGeplantKooperationProzent),
                                                        new Parameter("fpZuschussGeplKooperation", ZuschussGeplantKooperation),
                                                        new Parameter("fpZuschussGeplWerbekostenProz", ZuschussGeplantWerbekostenProzent),
                                                        new Parameter("fpZuschussGeplWerbekosten", ZuschussGeplantWerbekosten),
                                                        new Parameter("fpZuschussGeplSonstige1Proz", ZuschussGeplantSonstige1Prozent),
                                                        new Parameter("fpZuschussGeplSonstige1", ZuschussGeplantSonstige1),
                                                        new Parameter("fpZuschussGeplSonstige2Proz", ZuschussGeplantSonstige2Prozent),
                                                        new Parameter("fpZuschussGeplSonstige2", ZuschussGeplantSonstige2),
                                                        new Parameter("fpZuschussGeplSkontiProz", ZuschussGeplantSkontiProzent),
                                                        new Parameter("fpZuschussGeplSkonti", ZuschussGeplantSkonti),
                                                        new Parameter("fpZuschussGeplGesamtProz", ZuschussGeplantGesamtProzent),
                                                        new Parameter("fpZuschussGeplGesamt", ZuschussGeplantGesamt),
                                                        new Parameter("fpZuschussGewJahrProz", ZuschussGewährtJahrProzent),
                                                        new Parameter("fpZuschussGewJahr", ZuschussGewährtJahr),
                                                        new Parameter("fpZuschussGewQuartalProz", ZuschussGewährtQuartalProzent),
                                                        new Parameter("fpZuschussGewQuartal", ZuschussGewährtQuartal),
                                                        new Parameter("fpZuschussGewKooperationProz", ZuschussGewährtKooperationProzent),
                                                        new Parameter("fpZuschussGewKooperation", ZuschussGewährtKooperation),
                                                        new Parameter("fpZuschussGewWerbekostenProz", ZuschussGewährtWerbekostenProzent),
                                                        new Parameter("fpZuschussGewWerbekosten", ZuschussGewährtWerbekosten),
                                                        new Parameter("fpZuschussGewSonstige1Proz", ZuschussGewährtSonstige1Prozent),
                                                        new Parameter("fpZuschussGewSonstige1", ZuschussGewährtSonstige1),
                                                        new Parameter("fpZuschussGewSonstige2Proz", ZuschussGewährtSonstige2Prozent),
                                                        new Parameter("fpZuschussGewSonstige2", ZuschussGewährtSonstige2),
                                                        new Parameter("fpZuschussGewSkontiProz", ZuschussGewährtSkontiProzent),
                                                        new Parameter("fpZuschussGewSkonti", ZuschussGewährtSkonti),
                                                        new Parameter("fpZuschussGewGesamtProz", ZuschussGewährtGesamtProzent),
                                                        new Parameter("fpZuschussGewGesamt", ZuschussGewährtGesamt)
                                                    };

            // The first save of a new record inserts it and keeps the generated key; later saves
            // address the row by that key.
            if (isNew)
            {
                id = dbConn.InsertValues_ID("kundenzuschuesse", parameters);
            }
            else
            {
                dbConn.UpdateValues("kundenzuschuesse", "kundenzuschussID=" + id.ToString(), parameters);
            }
            // Cleared after either branch, so a second Save on the same object updates the row it
            // just inserted instead of inserting another.
            isNew = false;
        }

        /// <summary>
        /// Removes the row with the current id; the object's fields and IsNew stay as they are.
        /// </summary>
        public void Delete()
        {
            try
            {
                dbConn.nonquery("DELETE FROM kundenzuschuesse WHERE kundenZuschussID=" + id.ToString() + "");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public bool IsNew
        {
            get { return isNew; }
        }

        public bool Modified
        {
            get { return false; }
        }

        public void SetModified()
        {
        }

        public void Reject()
        {
        }

    }

    /// <summary>
    /// Stateless calculation helper; the private constructor keeps it from being instantiated.
    /// </summary>
    public class ZuschüsseBerechnung
    {
        private ZuschüsseBerechnung() { }

        /// <summary>
        /// Turns the amounts into a yearly sum. The quarterly amount counts four times and every
        /// other amount once. Example: jahr 100, quartal 25, skonti 10 and the rest 0 gives 100 +
        /// 100 + 10 = 210. It takes only amounts, with no percentage parameters.
        /// </summary>
        public static decimal GetSummeZuschüsse(Decimal jahr, Decimal quartal, Decimal kooperation, Decimal werbekosten, Decimal sonstige1, Decimal sonstige2, Decimal skonti)
        {
            return jahr + (4 * quartal) + kooperation + werbekosten + sonstige1 + sonstige2 + skonti;
        }
    }

}
