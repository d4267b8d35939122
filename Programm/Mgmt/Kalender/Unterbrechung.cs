using System;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Mgmt.EinsatzPlanung;
using PersonalModul.PersonalEinrichtung.Urlaubsart;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using PersonalModul;

namespace Mgmt.Kalender
{
    /// <summary>
    /// Unterbrechung.
    /// </summary>
    public class Unterbrechung : Datensatz
    {
        /// <summary>
        /// Anwesenheit.
        /// </summary>
        public Anwesenheit Anwesenheit { get; }

        /// <summary>
        /// Art der Unterbrechung.
        /// </summary>
        public Unterbrechungsart Unterbrechungsart { get; set; }

        /// <summary>
        /// Von-Zeit.
        /// </summary>
        public int Von { get; private set; }

        /// <summary>
        /// Bis-Zeit.
        /// </summary>
        public int? Bis { get; private set; }

        /// <summary>
        /// Erfassungsquelle der Von-Zeit.
        /// </summary>
        public Erfassungsquelle ErfassungsquelleVon { get; private set; }

        /// <summary>
        /// Erfassungsquelle der Bis-Zeit.
        /// </summary>
        public Erfassungsquelle ErfassungsquelleBis { get; private set; }

        /// <summary>
        /// Unterbrechung manuell verändert.
        /// </summary>
        public bool ManuellGeändertVon { get; private set; }

        /// <summary>
        /// Unterbrechung manuell verändert.
        /// </summary>
        public bool ManuellGeändertBis { get; private set; }
        

        /// <summary>
        /// Erstellt ein neue Unterbrechung.
        /// </summary>
        /// <param name="Anwesenheit">Anwesenheit.</param>
        public Unterbrechung(Anwesenheit Anwesenheit) : base(null)
        {
            this.Anwesenheit = Anwesenheit;
            // The default type is the active break type with the lowest ID. If none exists, a type
            // named "Neu" is created and saved in the database at once.
            Unterbrechungsart = Unterbrechungsart.Cache.LoadAll().Where(w => w.IsAktiv).OrderBy(o => o.ID).FirstOrDefault();
            if (Unterbrechungsart == null)
            {
                Unterbrechungsart = new Unterbrechungsart { Bezeichnung = Sprachtools.Translate("Neu") };
                Unterbrechungsart.Save();
            }

            // As with Anwesenheit, a new break starts with both sources set to manual.
            ErfassungsquelleVon = Erfassungsquelle.Manuell;
            ErfassungsquelleBis = Erfassungsquelle.Manuell;
        }

        /// <summary>
        /// Erstellt eine Unterbrechung anhand der übergebenen ID.
        /// </summary>
        /// <param name="ID">ID.</param>
        /// <param name="Load">Gibt an, ob die Unterbrechung direkt geladen wird.</param>
        public Unterbrechung(Anwesenheit Anwesenheit, int ID, bool Load = true) : base(ID, Load, null)
        {
            this.Anwesenheit = Anwesenheit;
        }

        /// <summary>
        /// Definition der Datenbankzuordnung und zusätzlicher Parameter.
        /// </summary>
        public static TableDefinition Table { get; } = new TableDefinition(
            "zefUnterbrechung",
            "ZefUnterbrechungID",
            Sprachtools.Translate("Unterbrechung"));

        /// <summary>
        /// Definition der Datenbankzuordnung und zusätzlicher Parameter.
        /// </summary>
        public override TableDefinition TableDefinition => Table;


        /// <summary>
        /// Gibt die Speicherparameter zurück.
        /// </summary>
        /// <returns>Die Speicherparameter.</returns>
        protected override Parameter[] GetSaveParameter()
        {
            // The source IDs are stored with a sign for the manual flag, in the same way as in
            // Anwesenheit.GetSaveParameter.
            return new Parameter[] {
                new Parameter("ZefAnwesenheitID", Anwesenheit.ID),
                new Parameter("MinutenVon", Von),
                new Parameter("MinutenBis", Bis),
                new Parameter("eErfassungTypVon", ErfassungsquelleVon.ID*(ManuellGeändertVon?-1:1)),
                new Parameter("eErfassungTypBis", ErfassungsquelleBis.ID*(ManuellGeändertBis?-1:1)),
                new Parameter("ZefUnterbrechungsartID", Unterbrechungsart.ID),
            };
        }

        /// <summary>
        /// Lädt die Daten aus einem IDataReaderEx in die Felder.
        /// </summary>
        /// <param name="rd">Der IDataReaderEx, der die Daten enthält.</param>
        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            LoadFields(rd);
        }

        /// <summary>
        /// Präfix selects aliased columns, as in the joined query of Anwesenheit.Load.
        /// </summary>
        public void LoadFields(IDataReaderEx rd, string Präfix = null)
        {
            // A row that belongs to a different attendance throws an exception, so a break is
            // never attached to the wrong parent.
            if (Anwesenheit.ID != rd.GetInt32(Präfix + "ZefAnwesenheitID"))
            {
                throw new InvalidOperationException(string.Format("Invalide AnwesenheitID {0} statt {1}.", rd.GetInt32(Präfix + "ZefAnwesenheitID"), Anwesenheit.ID));
            }

            Von = rd.GetInt32(Präfix + "MinutenVon");
            Bis = rd.GetNullableInt(Präfix + "MinutenBis");
            // The break type is looked up in the cache by ID and is not loaded separately.
            Unterbrechungsart = Unterbrechungsart.Cache.Get(rd.GetInt32(Präfix + "ZefUnterbrechungsartID"));

            // The absolute value gives the source ID, and a negative sign marks a manual change.
            int erfassungVon = rd.GetInt32(Präfix + "eErfassungTypVon");
            ErfassungsquelleVon = EnumWrapper.GetByID<Erfassungsquelle>(Math.Abs(erfassungVon));
            ManuellGeändertVon = erfassungVon < 0;

            int erfassungBis = rd.GetInt32(Präfix + "eErfassungTypBis");
            ErfassungsquelleBis = EnumWrapper.GetByID<Erfassungsquelle>(Math.Abs(erfassungBis));
            ManuellGeändertBis = erfassungBis < 0;
        }

        /// <summary>
        /// Trägt eine Von-Zeit ein.
        /// </summary>
        /// <param name="Von">Von-Zeit.</param>
        /// <param name="Erfassungsquelle">Quelle aus der die Zeit stammt.</param>
        public void SetVon(int Von, Erfassungsquelle Erfassungsquelle)
        {
            // A manual entry raises the flag only when the value differs. Other sources replace
            // the stored source and leave the flag unchanged.
            if (Erfassungsquelle == Erfassungsquelle.Manuell)
            {
                if (this.Von != Von)
                {
                    ManuellGeändertVon = true;
                }
            }
            else
            {
                ErfassungsquelleVon = Erfassungsquelle;
            }

            this.Von = Von;
        }

        /// <summary>
        /// Trägt eine Bis-Zeit ein.
        /// </summary>
        /// <param name="Bis">Bis-Zeit.</param>
        /// <param name="Erfassungsquelle">Quelle aus der die Zeit stammt.</param>
        public void SetBis(int? Bis, Erfassungsquelle Erfassungsquelle)
        {
            // This follows the same rule as SetVon, and a change between null and a value also
            // counts as different.
            if (Erfassungsquelle == Erfassungsquelle.Manuell)
            {
                if (this.Bis != Bis)
                {
                    ManuellGeändertBis = true;
                }
            }
            else
            {
                ErfassungsquelleBis = Erfassungsquelle;
            }

            this.Bis = Bis;
        }
    }
}
