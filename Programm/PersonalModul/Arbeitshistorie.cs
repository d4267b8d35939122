/*
 * Stores one employment period per record, with an entry date and an exit date, in the
 * arbeitshistorie table. The person's ID goes into either the LeihArbID or the PersID column
 * depending on whether the person is a temporary worker. The shared Datensatz base calls the save
 * and load overrides here, and Load reads all periods of one person, newest entry first.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using System.Collections.Generic;
using System.Data;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;

namespace PersonalModul
{
    public class Arbeitshistorie : Datensatz
    {
        /// <summary>
        /// Creates an unsaved record; the base receives null instead of an ID.
        /// </summary>
        public Arbeitshistorie(int PersonalID, PersonalArt PersonalArt, DateTime EintrittsDatum, DateTime AustrittsDatum)     
          : base(null)
        {
            this.PersonalBaseID = PersonalID;
            this.PersonalArt = PersonalArt;
            this.EintrittsDatum = EintrittsDatum;
            this.AustrittsDatum = AustrittsDatum;
        }
        public Arbeitshistorie(int ID, bool Load = true)
           : base(ID, Load: Load)
        {
        }

        public int PersonalBaseID { get; private set; }
        public PersonalArt PersonalArt { get; private set; }
        public DateTime AustrittsDatum { get; set; }
        public DateTime EintrittsDatum { get; set; }

        public override TableDefinition TableDefinition { get { return Definition; } }

        protected override Parameter[] GetSaveParameter()
        {
            // Exactly one of the two ID columns is filled: for a temporary worker PersID is null
            // and LeihArbID holds the ID, and for anyone else the reverse.
            return new Parameter[]
            {
                new Parameter("dateEintritt", EintrittsDatum),
                new Parameter("dateAustritt", AustrittsDatum),
                new Parameter("PersID", PersonalArt == PersonalArt.Leiharbeiter ? null : PersonalBaseID),
                new Parameter("LeihArbID", PersonalArt != PersonalArt.Leiharbeiter ? null : PersonalBaseID),
                new Parameter("eArt", PersonalArt.ID),
            };
        }

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            // eArt must be read first, because it decides which column holds the person's ID.
            PersonalArt = EnumWrapper.GetByID<PersonalArt>(rd.GetInt32("eArt"));
            PersonalBaseID = rd.GetInt32(PersonalArt == PersonalArt.Leiharbeiter ? "LeiharbID" : "PersID");
            EintrittsDatum = rd.GetDateTime("dateEintritt");
            AustrittsDatum = rd.GetDateTime("dateAustritt");
        }

        public static List<Arbeitshistorie> Load(PersonalTable PersonalTable, int PersonalID)
        {
            var historien = new List<Arbeitshistorie>();
            // The PersonalTable argument picks the ID column the same way the save code does, so a
            // person's periods are only found in the table that matches them.
            using (var rd = DbConnection.Current.getResultReaderEx(
              " SELECT * FROM arbeitshistorie" +
              $" WHERE {(PersonalTable == PersonalTable.Leiharbeiter ? "LeiharbID" : "PersID")} = {PersonalID}" +
              " ORDER BY dateEintritt DESC"))
            {
                while (rd.Read())
                {
                    // Load: false keeps the constructor from reading the record itself; LoadFields
                    // then fills it from the current reader row.
                    var h = new Arbeitshistorie(rd.GetInt32("HistorieID"), false);
                    h.LoadFields(rd);
                    historien.Add(h);
                }
            }
            return historien;
        }

        public static TableDefinition Definition { get; } = new TableDefinition("arbeitshistorie", "HistorieID", Sprachtools.Translate("Arbeitshistorie"), null, null);
    }
}
