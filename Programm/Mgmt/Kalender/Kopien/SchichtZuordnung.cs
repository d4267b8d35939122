/*
 * Represents one row of the schichtZuordnung table, which assigns an optional Schicht to a week
 * number and weekday of a Schichtplan within a validity date range. A new record starts with an
 * unbounded range, and a stored one is loaded by ID or in bulk through Load. Load joins schicht to
 * pick up the shift's number and label, then fills each record from the current reader row. Every
 * record is bound to the Schichtplan object it was created with, and loading checks that the row
 * belongs to that plan. CreateCopy produces an unsaved duplicate for another plan, with the option
 * to narrow its range.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mgmt.EinsatzPlanung;
using Mgmt.EinsatzPlanung.Overrides;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Brushes;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Tools;
using WindowsControlLibrary.Tools.Toolbars.Extensions;

namespace Mgmt.Kalender
{
    public class SchichtZuordnung : Datensatz
    {
        /// <summary>
        /// Table name and key column the Datensatz base uses for this record; the TableDefinition
        /// override returns this instance.
        /// </summary>
        public static TableDefinition Table { get; } = new TableDefinition("schichtZuordnung", "SchichtZuordnungID", Sprachtools.Translate("Schichtzuordnung"));

        /// <summary>
        /// Passing null to the base creates a record without an ID. The range runs from the
        /// smallest to the largest date, so IsGültig is true for any date until the bounds are
        /// narrowed.
        /// </summary>
        public SchichtZuordnung(Schichtplan Schichtplan, byte Wochennummer, Wochentag Wochentag) : base(null)
        {
            this.Schichtplan = Schichtplan;
            this.Wochennummer = Wochennummer;
            this.Wochentag = Wochentag;
            this.GültigVonDatum = DateTime.MinValue.Date;
            this.GültigBisDatum = DateTime.MaxValue.Date;
        }
        /// <summary>
        /// The owning plan is supplied by the caller because the row stores only SchichtplanID;
        /// LoadFieldsRaw checks that the two match.
        /// </summary>
        public SchichtZuordnung(Schichtplan Schichtplan, int ID, bool Load = true) : base(ID, Load) => this.Schichtplan = Schichtplan;

        /// <summary>Übergeordneter Schichplan</summary>
        public Schichtplan Schichtplan { get; }
        /// <summary>Wochennummer, auf deren Woche sich diese Überstimmung bezieht                 </summary>
        public byte Wochennummer { get; set; }
        /// <summary>Enthält den Bezug des Schichtmodells-Wochentag</summary>
        public Wochentag Wochentag { get; private set; }
        /// <summary>FK.schicht.SchichtID</summary>
        public int? SchichtID { get; set; }
        /// <summary>Gültig ab</summary>
        public DateTime GültigVonDatum { get; set; }
        /// <summary>Gültig bis</summary>
        public DateTime GültigBisDatum { get; set; }
        /// <summary>Nummer der Schicht</summary>
        public string SchichtNummer { get; set; }
        /// <summary>Bezeichnung der Schicht</summary>
        public string SchichtBezeichnung { get; set; }
        public bool Removed { get; set; }

        /// <inheritdoc />
        public override TableDefinition TableDefinition => Table;

        /// <inheritdoc />
        protected override Parameter[] GetSaveParameter() => new[]{ 
                                                                        new Parameter("SchichtplanID", this.Schichtplan.ID),
                                                                        new Parameter("Wochennummer", this.Wochennummer),
                                                                        new Parameter("eWochentag", this.Wochentag),
            new Parameter("SchichtID", this.SchichtID),
                                                                        new Parameter("dateGueltigVon", this.GültigVonDatum),
                                                                        new Parameter("dateGueltigBis", this.GültigBisDatum),
                                                                    };

        /// <inheritdoc />
        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            // Rejects a row that belongs to a different plan instead of attaching it to the wrong
            // Schichtplan.
            if (this.Schichtplan.ID != rd.GetInt32("SchichtplanID")) throw new InvalidOperationException($"Invalide Schichtplan-ID {rd.GetInt32("SchichtplanID")} statt {Schichtplan.ID}");
            SchichtID = rd.GetNullableInt("SchichtID");
            Wochennummer = rd.GetByte("Wochennummer");
            Wochentag = EnumWrapper.GetByID<Wochentag>(rd.GetInt32("eWochentag"));
            GültigVonDatum = rd.GetDateTime("dateGueltigVon");
            GültigBisDatum = rd.GetDateTime("dateGueltigBis");
            // The shift's number and label exist only when the query joined schicht, as Load does.
            // With any other reader TryGetOrdinal is negative and both fields stay unset.
            if (rd.TryGetOrdinal("aNummer") >= 0)
            {
                SchichtNummer = rd.GetString("aNummer");
                // aBezeichnung is parsed by ZJson and resolved to the current user's language
                // code.
                SchichtBezeichnung = new ZJson(User.Current.IsoCode, rd.GetString("aBezeichnung")).GetString();
            }
        }

        /// <summary>
        /// Inclusive at both ends and compares only the date part. Example: with a range from 1.3.
        /// to 31.3., the value 31.3. 18:00 becomes 31.3. and counts as valid.
        /// </summary>
        public bool IsGültig(DateTime GültigDatum) => this.GültigVonDatum <= GültigDatum.Date && this.GültigBisDatum >= GültigDatum.Date; 

        /// <summary>
        /// Returns an unsaved record (no ID) for the given plan with the same week, weekday and
        /// shift. A null bound keeps this record's bound, and a given bound is cut to its date.
        /// Example: passing 5.4. 10:00 as the start gives a range from 5.4. to the old end.
        /// </summary>
        public SchichtZuordnung CreateCopy(Schichtplan Schichtplan, DateTime? GültigVonDatum, DateTime? GültigBisDatum)
        {
            return new SchichtZuordnung(Schichtplan, this.Wochennummer, this.Wochentag)
            {
                SchichtID = this.SchichtID,
                SchichtNummer = this.SchichtNummer,
                SchichtBezeichnung = this.SchichtBezeichnung,
                GültigVonDatum = GültigVonDatum != null ? GültigVonDatum.GetValueOrDefault().Date : this.GültigVonDatum,
                GültigBisDatum = GültigBisDatum != null ? GültigBisDatum.GetValueOrDefault().Date : this.GültigBisDatum,
            };
        }
        /// <summary>Gibt den Gültigkeit-Text als Übersetzung zurück</summary>
        /// <returns></returns>
        public string GetGültigkeitString() => Zeitspanne.GetZeitspanneString(this.GültigVonDatum, this.GültigBisDatum);


        /// <summary>Lädt die Schichtzuordnungen des angegebenen Schichtplans                                                                                    </summary>
        /// <param name="Schichtplan">Übergeordneter Schichtplan                                                                                                </param>
        /// <param name="GültigVonDatum">Definiert den Zeitraum. Kann angegeben werden, beide Parameter sollten gleichzeitig vorliegen.                         </param>
        /// <param name="GültigBisDatum">Definiert den Zeitraum. Kann angegeben werden, beide Parameter sollten gleichzeitig vorliegen.                         </param>
        public static List<SchichtZuordnung> Load(Schichtplan Schichtplan, DateTime? GültigVonDatum = null, DateTime? GültigBisDatum = null)
        {
            // Keeps records whose range overlaps the optional window: the end is on or after the
            // window start, and the start is on or before the window end. Example: for a window of
            // 10. to 20., a record from 1. to 9. is dropped and one from 15. to 30. is kept. With
            // only one bound the filter is open on the other side.
            var Result = new List<SchichtZuordnung>();

            // The LEFT JOIN keeps assignments without a shift. The condition dateGueltigBis >=
            // dateGueltigVon drops rows with an inverted range.
            var SQL = " SELECT schichtZuordnung.*, schicht.aNummer, schicht.aBezeichnung  FROM schichtZuordnung LEFT JOIN schicht ON schicht.SchichtID=schichtZuordnung.SchichtID " +
                      " WHERE schichtZuordnung.SchichtplanID=" + Schichtplan.ID.ToString() + " AND dateGueltigBis >= dateGueltigVon" +
                      (GültigVonDatum == null ? null : " AND schichtZuordnung.dateGueltigBis >= " + DbTools.DateTimeToDBValueApostr(GültigVonDatum.Value.Date)) +
                      (GültigBisDatum == null ? null : " AND schichtZuordnung.dateGueltigVon <= " + DbTools.DateTimeToDBValueApostr(GültigBisDatum.Value.Date)) +
                      " ORDER BY SchichtZuordnungID";

            using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(SQL))
            {
                while (rd.Read())
                {
                    // Created with Load false so the constructor does not read the row again; the
                    // fields come from the current reader row instead.
                    var Schicht = new SchichtZuordnung(Schichtplan, rd.GetInt32("SchichtZuordnungID"), false);
                    Schicht.LoadFields(rd);
                    Result.Add(Schicht);
                }
            }
            return Result;
        }
    }
}
