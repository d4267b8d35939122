/*
 * Models a break within an attendance, with start and end as minutes from the start of the owning
 * attendance's shift day, plus a break type. It keeps the same capture-source and manually-changed
 * bookkeeping as Anwesenheit, including the sign encoding of the stored source IDs. Breaks are
 * created by Anwesenheit.UnterbrechungStart or filled from the joined rows of Anwesenheit.Load
 * through LoadFields with a column prefix.
 */
using System;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using Mgmt.EinsatzPlanung;
using PersonalModul.PersonalEinrichtung.Urlaubsart;

namespace Mgmt.Kalender
{
    public class Unterbrechung : Datensatz
    {
        /// <summary>
        /// A new break takes the active type with the lowest ID. If none exists, a type with the
        /// translated name "Neu" is created and saved at once, so constructing a break can write to
        /// the database.
        /// </summary>
        public Unterbrechung(Anwesenheit Anwesenheit) : base(null)
        {
            this.Anwesenheit = Anwesenheit;
            Unterbrechungsart = Unterbrechungsart.Cache.LoadAll().Where(w => w.IsAktiv).OrderBy(o => o.ID).FirstOrDefault();
            if (Unterbrechungsart == null)
            {
                Unterbrechungsart = new Unterbrechungsart() { Bezeichnung = Sprachtools.Translate("Neu") };
                Unterbrechungsart.Save();
            }
            ErfassungsquelleVon = Erfassungsquelle.Manuell;
            ErfassungsquelleBis = Erfassungsquelle.Manuell;
        }        

        /// <summary>
        /// The owner must already have its ID, because LoadFields compares it with the row's
        /// attendance ID.
        /// </summary>
        public Unterbrechung(Anwesenheit Anwesenheit, int ID, bool Load = true) : base(ID, Load, null)
        {
            this.Anwesenheit = Anwesenheit;
        }

        public Anwesenheit Anwesenheit { get; }
        public Unterbrechungsart Unterbrechungsart { get; set; }

        /// <summary>
        /// Minuten ab Beginn des Schichttags
        /// </summary>
        public int Von { get; private set; }

        /// <summary>
        /// Minuten ab Beginn des Schichttags
        /// </summary>
        public int? Bis { get; private set; }

        public Erfassungsquelle ErfassungsquelleVon { get; private set; }
        public Erfassungsquelle ErfassungsquelleBis { get; private set; }

        /// <summary>
        /// Unlike in Anwesenheit, these flags can only change through SetVon, SetBis or LoadFields.
        /// </summary>
        public bool ManuellGeändertVon { get; private set; }
        public bool ManuellGeändertBis { get; private set; }        

        public static TableDefinition Table { get; } = new TableDefinition("zefUnterbrechung", "ZefUnterbrechungID", Sprachtools.Translate("Unterbrechung"));

        public override TableDefinition TableDefinition => Table;

        /// <summary>
        /// As in Anwesenheit, a negative source ID marks a manual change; source 3 flagged as
        /// manual is saved as -3.
        /// </summary>
        protected override Parameter[] GetSaveParameter()
        {
            return new Parameter[]
            {
                new Parameter("ZefAnwesenheitID", Anwesenheit.ID),
                new Parameter("MinutenVon", Von),
                new Parameter("MinutenBis", Bis),
                new Parameter("eErfassungTypVon", ErfassungsquelleVon.ID * (ManuellGeändertVon ? -1 : 1)),
                new Parameter("eErfassungTypBis", ErfassungsquelleBis.ID * (ManuellGeändertBis ? -1 : 1)),
                new Parameter("ZefUnterbrechungsartID", Unterbrechungsart.ID)                
            };
        }

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            LoadFields(rd);
        }

        /// <summary>
        /// Präfix selects the column names: none for the table's own columns and u_ for the join in
        /// Anwesenheit.Load, where a null prefix concatenates as empty. A row belonging to a
        /// different attendance throws InvalidOperationException before any field is set.
        /// </summary>
        public void LoadFields(IDataReaderEx rd, string Präfix = null)
        {
            if (Anwesenheit.ID != rd.GetInt32(Präfix + "ZefAnwesenheitID"))
                throw new InvalidOperationException($"Invalide AnwesenheitID {rd.GetInt32(Präfix + "ZefAnwesenheitID")} statt {Anwesenheit.ID}.");
            Von = rd.GetInt32(Präfix + "MinutenVon");
            Bis = rd.GetNullableInt(Präfix + "MinutenBis");
            Unterbrechungsart = Unterbrechungsart.Cache.Get(rd.GetInt32(Präfix + "ZefUnterbrechungsartID"), true);
            int eErfassungTypVon = rd.GetInt32(Präfix + "eErfassungTypVon");
            ErfassungsquelleVon = EnumWrapper.GetByID<Erfassungsquelle>(Math.Abs(eErfassungTypVon));
            ManuellGeändertVon = eErfassungTypVon < 0;
            int eErfassungTypBis = rd.GetInt32(Präfix + "eErfassungTypBis");
            ErfassungsquelleBis = EnumWrapper.GetByID<Erfassungsquelle>(Math.Abs(eErfassungTypBis));
            ManuellGeändertBis = eErfassungTypBis < 0;
        }

        /// <summary>
        /// Follows the same rules as Anwesenheit.SetVon: Manuell only flags a real change, and any
        /// other source replaces the stored source.
        /// </summary>
        public void SetVon(int Von, Erfassungsquelle Erfassungsquelle)
        {
            if (Erfassungsquelle == Erfassungsquelle.Manuell)
            {
                if (this.Von != Von)
                    ManuellGeändertVon = true;
            }
            else
                ErfassungsquelleVon = Erfassungsquelle;
            this.Von = Von;
        }

        /// <summary>
        /// Null means the break is still open, which Anwesenheit.UnterbrechungStart and SchichtEnde
        /// look for on the last break.
        /// </summary>
        public void SetBis(int? Bis, Erfassungsquelle Erfassungsquelle)
        {
            if (Erfassungsquelle == Erfassungsquelle.Manuell)
            {
                if (this.Bis != Bis)
                    ManuellGeändertBis = true;
            }
            else
                ErfassungsquelleBis = Erfassungsquelle;
            this.Bis = Bis;
        }       
    }
}
