/*
 * Stores one employment period of a person, with entry and exit date, in the arbeitshistorie
 * table. The column that holds the person's ID depends on PersonalArt: Leiharbeiter use the
 * LeiharbID column and every other kind uses PersID. Saving writes null into the unused column.
 * The static Load reads all periods of one person, newest entry first.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using System.Collections.Generic;
using System.Data;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace PersonalModul
{
    public class Arbeitshistorie : Datensatz
    {
        public static TableDefinition Definition { get; } = new TableDefinition("arbeitshistorie", "HistorieID", Translate("Arbeitshistorie"));

        /// <summary>
        /// Either a personnel ID or a Leiharbeiter ID; only PersonalArt tells the two apart.
        /// </summary>
        public int PersonalBaseID { get; private set; }
        public PersonalArt PersonalArt { get; private set; }
        public DateTime AustrittsDatum { get; set; }
        public DateTime EintrittsDatum { get; set; }

        public Arbeitshistorie(int PersonalID, PersonalArt PersonalArt, DateTime EintrittsDatum, DateTime AustrittsDatum) : base(Prov: null)
        {
            this.PersonalBaseID = PersonalID;
            this.PersonalArt = PersonalArt;
            this.EintrittsDatum = EintrittsDatum;
            this.AustrittsDatum = AustrittsDatum;
        }

        public Arbeitshistorie(int ID, bool Load = true) : base(ID, Load, Prov: null)
        { }

        public override TableDefinition TableDefinition => Definition;

        protected override Parameter[] GetSaveParameter()
        {
            return new[]
            {
                new Parameter("dateEintritt", EintrittsDatum),
                new Parameter("dateAustritt", this.AustrittsDatum),
                // wenn Personal leihind, dann auf null setzen
                new Parameter("PersID", this.PersonalArt == PersonalModul.PersonalArt.Leiharbeiter ? null : (object)PersonalBaseID),
                new Parameter("LeihArbID", this.PersonalArt != PersonalModul.PersonalArt.Leiharbeiter ? null : (object)PersonalBaseID),
                new Parameter("eArt", this.PersonalArt.ID)
            };
        }

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            // eArt must be read first because it decides which column PersonalBaseID comes from.
            PersonalArt = EnumWrapper.GetByID<PersonalArt>(rd.GetInt32("eArt"));
            PersonalBaseID = rd.GetInt32(this.PersonalArt == PersonalModul.PersonalArt.Leiharbeiter ? "LeiharbID" : "PersID");
            EintrittsDatum = rd.GetDateTime("dateEintritt");
            AustrittsDatum = rd.GetDateTime("dateAustritt");
        }

        public static List<Arbeitshistorie> Load(PersonalArt PersonalArt, int PersonalID)
        {
            List<Arbeitshistorie> rückgabe = new List<Arbeitshistorie>();
            // The WHERE column is chosen the same way as in LoadFieldsRaw, so the PersonalArt
            // passed in must match the kind of ID given.
            using (var rd = DbConnection.Current.getResultReaderEx(
                  " SELECT * FROM arbeitshistorie"
                + $" WHERE {(PersonalArt == PersonalModul.PersonalArt.Leiharbeiter ? "LeiharbID" : "PersID")} = {PersonalID}" +
                  " ORDER BY dateEintritt DESC"))
            {
                while (rd.Read())
                {
                    // Load: false lets LoadFields fill the row from the reader that is already
                    // open, instead of the constructor reading the row again.
                    var eintrag = new Arbeitshistorie(rd.GetInt32("HistorieID"), Load: false);
                    eintrag.LoadFields(rd);
                    rückgabe.Add(eintrag);
                }
            }
            return rückgabe;
        }
    }
}
