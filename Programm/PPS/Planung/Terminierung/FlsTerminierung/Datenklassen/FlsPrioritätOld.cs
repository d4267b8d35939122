/*
 * Reads and writes priority records of table flsprioritaet. Save inserts a new record, storing the
 * generated ID, or updates an existing one that was flagged through SetModified; Delete and
 * Discard are not supported. LoadAllFromTable returns every row keyed by its ID, plus the shared
 * None entry under key 0.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen
{
    public class FlsPrioritätOld : IDatensatz
    {
        #region Privates

        protected DbConnection dbConn => DbConnection.Current;

        private FlsPrioritätOld(int ID)
        {
            this.ID = ID;
        }

        #endregion Privates

        /// <inheritdoc cref="FlsPrioritätOld(int)"/>
        public FlsPrioritätOld()
            : this(-1)
        {
        }

        public int ID { get; set; }

        public int Priorität { get; set; }

        public string Bezeichnung { get; set; }

        /// <summary>
        /// The public constructor uses ID -1, so any negative ID counts as unsaved.
        /// </summary>
        public bool IsNew => ID < 0;

        public bool Modified { get; set; }

        private Parameter[] GetSaveParameter() => new[]
        {
            new Parameter("Prioritaet", Priorität),
            new Parameter("aBezeichnung", Bezeichnung)
        };

        public void Delete()
        {
            throw new NotSupportedException();
        }

        public void Discard()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Existing records are written only when Modified is set; Save does not reset that flag.
        /// </summary>
        public void Save()
        {
            if (IsNew)
            {
                ID = dbConn.InsertValues_ID("flsprioritaet", GetSaveParameter());
            }
            else if (Modified)
            {
                dbConn.UpdateValues("flsprioritaet",
                                    $"FlsPrioritaetID = {ID}",
                                    GetSaveParameter());
            }
        }

        public void SetModified()
        {
            Modified = true;
        }

        public static Dictionary<int, FlsPrioritätOld> LoadAllFromTable()
        {
            // The result starts with None under key 0, so a table row with ID 0 makes Add throw.
            Dictionary<int, FlsPrioritätOld> Result = new Dictionary<int, FlsPrioritätOld> { { None.ID, None } };

            using (var dbDataReader =
                DbConnection.Current
                            .getResultReaderEx("SELECT * FROM flsprioritaet"))
            {
                while (dbDataReader.Read())
                {
                    // Prioritaet is read as a byte, so loaded priorities lie between 0 and 255.
                    var prio = new FlsPrioritätOld(dbDataReader.GetInt32("FlsPrioritaetID"))
                    {
                        Priorität = dbDataReader.GetByte("Prioritaet"),
                        Bezeichnung = dbDataReader.GetString("aBezeichnung")
                    };
                    Result.Add(prio.ID, prio);
                }
            }
            return Result;
        }

        #region None

        /// <summary>
        /// One shared instance with ID 0, no label and Int32.MaxValue as priority, above any value
        /// read from the table.
        /// </summary>
        public static FlsPrioritätOld None { get; } = new FlsPrioritätOld(0) { Priorität = Int32.MaxValue };

        #endregion
    }
}
