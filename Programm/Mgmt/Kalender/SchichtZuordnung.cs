/*
 * Stores one shift-plan entry: the shift, or none, that applies on a weekday of a given week
 * number within an inclusive date range. Entries are written through the base record's save
 * parameters and read back by the static Load, which joins the shift table to fill number and
 * description and keeps only rows of one plan overlapping an optional date window. IsGültig tests
 * one date against the range, and CreateCopy clones an entry into another plan with optionally
 * changed dates.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using Mgmt.EinsatzPlanung;
using System;
using System.Collections.Generic;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;

namespace Mgmt.Kalender
{
    public class SchichtZuordnung : DatabaseLibrary.Base.Datensatz
    {
        public SchichtZuordnung(Schichtplan Schichtplan, byte Wochennummer, Wochentag Wochentag) : base()
        {
            this.Schichtplan = Schichtplan;
            this.Wochennummer = Wochennummer;
            this.Wochentag = Wochentag;
            // New entries default to the widest possible range, so they apply on every date until
            // limited.
            GültigVonDatum = DateTime.MinValue.Date;
            GültigBisDatum = DateTime.MaxValue.Date;
        }

        /// <summary>
        /// Used for existing rows. Load passes false here and then fills the fields from its own
        /// reader row.
        /// </summary>
        public SchichtZuordnung(Schichtplan Schichtplan, int ID, bool Load = true) : base(ID, Load)
        {
            this.Schichtplan = Schichtplan;
        }

        public Schichtplan Schichtplan { get; }
        public byte Wochennummer { get; set; }
        public Wochentag Wochentag { get; private set; }
        public int? SchichtID { get; set; }

        public DateTime GültigVonDatum { get; set; }
        public DateTime GültigBisDatum { get; set; }

        public string SchichtNummer { get; set; }
        public string SchichtBezeichnung { get; set; }


        public bool Removed { get; set; }
        public override TableDefinition TableDefinition => Table;

        /// <summary>
        /// Only the key columns and the range are written. SchichtNummer and SchichtBezeichnung
        /// come solely from the join in Load and are never saved.
        /// </summary>
        protected override Parameter[] GetSaveParameter()
        {
            return new Parameter[]
            {
                    new Parameter("SchichtplanID", Schichtplan.ID) ,
                    new Parameter("Wochennummer", Wochennummer),
                    new Parameter("eWochentag", Wochentag),
                    new Parameter("SchichtID", SchichtID),
                    new Parameter("dateGueltigVon", GültigVonDatum),
                    new Parameter("dateGueltigBis", GültigBisDatum)
            };
        }
        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            // The row must belong to the plan passed in. Loading a row from another plan throws
            // instead of silently re-linking it.
            if (Schichtplan.ID != rd.GetInt32("SchichtplanID"))
                throw new InvalidOperationException($"Invalide Schichtplan-ID {rd.GetInt32("SchichtplanID")} statt {Schichtplan.ID}");

            SchichtID = rd.GetNullableInt("SchichtID");
            Wochennummer = rd.GetByte("Wochennummer");
            // The weekday is stored by its enum ID under eWochentag and mapped back through
            // EnumWrapper.
            Wochentag = EnumWrapper.GetByID<Wochentag>(rd.GetInt32("eWochentag"));

            GültigVonDatum = rd.GetDateTime("dateGueltigVon");
            GültigBisDatum = rd.GetDateTime("dateGueltigBis");

            // The shift number and description are only present when the query joined the shift
            // table. Rows read without that join keep them null.
            if (rd.TryGetOrdinal("aNummer") >= 0)
            {
                SchichtNummer = rd.GetString("aNummer");
                // The stored description holds text per language; the current user's language is
                // picked from it.
                SchichtBezeichnung = new ZJson(WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode, rd.GetString("aBezeichnung")).GetString();
            }
        }

        /// <summary>
        /// Both ends are inclusive and only the date part of the argument is compared. An entry
        /// running from 1 to 5 May applies on 5 May at 23:00.
        /// </summary>
        public bool IsGültig(DateTime GültigDatum) => GültigVonDatum <= GültigDatum.Date && GültigBisDatum >= GültigDatum.Date;

        /// <summary>
        /// The copy is built through the new-entry constructor, so it has no ID of its own until
        /// saved. Passed dates are cut to the day and omitted ones keep this entry's values: a
        /// start of 3 June 14:00 becomes 3 June, and the end stays unchanged.
        /// </summary>
        public SchichtZuordnung CreateCopy(Schichtplan Schichtplan, DateTime? GültigVonDatum = null, DateTime? GültigBisDatum = null)
        {
            return new SchichtZuordnung(Schichtplan, Wochennummer, Wochentag)
            {
                SchichtID = SchichtID,
                SchichtNummer = SchichtNummer,
                SchichtBezeichnung = SchichtBezeichnung,
                GültigVonDatum = GültigVonDatum != null ? GültigVonDatum.Value.Date : this.GültigVonDatum,
                GültigBisDatum = GültigBisDatum != null ? GültigBisDatum.Value.Date : this.GültigBisDatum
            };
        }
        public string GetGültigkeitString()
        {
            return Zeitspanne.GetZeitspanneString(GültigVonDatum, GültigBisDatum);
        }

        public static List<SchichtZuordnung> Load(Schichtplan Schichtplan, DateTime? GültigVonDatum = null, DateTime? GültigBisDatum = null)
        {
            var list = new List<SchichtZuordnung>();

            // A row is kept when it ends on or after the window start and starts on or before the
            // window end, both inclusive. For a window of 1 to 7 May, an entry from 28 April to 2
            // May is kept and one starting 8 May is dropped. Rows whose end lies before their
            // start are always excluded.
            string sql = " SELECT schichtZuordnung.*, schicht.aNummer, schicht.aBezeichnung " +
                " FROM schichtZuordnung LEFT JOIN schicht ON schicht.SchichtID=schichtZuordnung.SchichtID " +
                " WHERE schichtZuordnung.SchichtplanID=" + Schichtplan.ID +
                " AND dateGueltigBis >= dateGueltigVon" +
                (GültigVonDatum == null ? null : " AND schichtZuordnung.dateGueltigBis >= " + DbTools.DateTimeToDBValueApostr(GültigVonDatum.Value.Date)) +
                (GültigBisDatum == null ? null : " AND schichtZuordnung.dateGueltigVon <= " + DbTools.DateTimeToDBValueApostr(GültigBisDatum.Value.Date)) +
                " ORDER BY SchichtZuordnungID";

            using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(sql))
            {
                while (rd.Read())
                {
                    // Passing false avoids a second query per row, because LoadFields reads the
                    // current row including the joined shift columns.
                    SchichtZuordnung schichtZuordnung = new SchichtZuordnung(Schichtplan, rd.GetInt32("SchichtZuordnungID"), false);
                    schichtZuordnung.LoadFields(rd);

                    list.Add(schichtZuordnung);
                }
            }

            return list;
        }

        /// <summary>
        /// One definition is shared by all instances and returned by TableDefinition.
        /// </summary>
        public static TableDefinition Table { get; } = new TableDefinition("schichtZuordnung", "SchichtZuordnungID", Sprachtools.Translate("Schichtzuordnung"));
    }
}
