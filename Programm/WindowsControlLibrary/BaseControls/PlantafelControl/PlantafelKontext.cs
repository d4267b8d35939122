/*
 * Holds the shared state of a planning board view: the active row dimension and its settings, the
 * visible date range, the horizontal scale in pixels per day, and the filtered and highlighted
 * messages. Subclasses supply the data, the settings objects and the loading. Drawing objects call
 * Zeit2Offset and Offset2Zeit to map between times and horizontal pixel positions. InitMeldungen
 * fills the message collections from LadeMeldungen, and EntladeDaten clears them and resets the
 * focus. Settings changed through the properties are written into the settings objects, and
 * SpeichereEinstellungen persists them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using WindowsControlLibrary.Base;
using static WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelTools;
using Timer = System.Threading.Timer;

namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
    public abstract class PlantafelKontext
    {
        /// <summary>
        /// RechteckObjekt.InitSize uses this to give an item with zero or negative width a width of
        /// DRAGPIXEL * 2 + 2, that is 8 pixels.
        /// </summary>
        public const int DRAGPIXEL = 3;

        /// <summary>
        /// Cache of the settings for the current row dimension. The getter fills it lazily, and
        /// setting ZeilenDimension replaces it.
        /// </summary>
        private PlantafelDimensionEinstellungen _plantafelDimensionEinstellungen;

        public PlantafelKontext(PlantafelFokus PlantafelFokus)
        {
            // A null focus throws at once, and Init is called on the focus before the context is
            // used.
            this.PlantafelFokus = PlantafelFokus ?? throw new ArgumentNullException(nameof(PlantafelFokus));
            PlantafelFokus.Init();
        }

        public PlantafelDimensionEinstellungen PlantafelDimensionEinstellungen
        {
            get
            {
                // The lookup uses the dictionary indexer, so a row dimension without an entry
                // throws KeyNotFoundException on first access.
                if (_plantafelDimensionEinstellungen == null)
                {
                    _plantafelDimensionEinstellungen = PlantafelDimensionEinstellungenDictionary[ZeilenDimension];
                }
                return _plantafelDimensionEinstellungen;
            }
        }

        public Dictionary<DateTime, string> Feiertage { get; protected set; } = new();

        public PlantafelDimension FarbDimension
        {
            get => PlantafelDimensionEinstellungen.ColorDimension;
            set => PlantafelDimensionEinstellungen.ColorDimension = value;
        }

        public PlantafelDimension LevelDimension
        {
            get => PlantafelDimensionEinstellungen.LevelDimension;
            set => PlantafelDimensionEinstellungen.LevelDimension = value;
        }

        public PlantafelDimension ZeilenDimension
        {
            get => PlantafelEinstellungen.ZeilenDimension;

            set
            {
                PlantafelEinstellungen.ZeilenDimension = value;
                // The cache is refreshed right after the value is stored, so the colour, level,
                // offset and row-height properties switch to the new dimension's settings.
                _plantafelDimensionEinstellungen = PlantafelDimensionEinstellungenDictionary[ZeilenDimension];
            }
        }

        public Zeitanzeigemodus Zeitanzeigemodus
        {
            get
            {
                return Zeitanzeigemodus.FromAnsichtBreite(BreitePixelPerDay);
            }
        }

        public PlantafelFokus PlantafelFokus { get; }

        public abstract List<PlantafelDimension> PlantafelDimensionen { get; }

        public abstract IPlantafelEinstellungen PlantafelEinstellungen { get; }

        public HashSet<IDatenElement> MeldungenHervorgehoben { get; set; }

        public abstract Dictionary<PlantafelDimension, PlantafelDimensionEinstellungen> PlantafelDimensionEinstellungenDictionary { get; }

        public List<Meldung> MeldungenGefiltert { get; set; }

        public DateTime EndeDatum { get; protected set; }

        /// <summary>
        /// The range ends one day after EndeDatum, so the whole end day lies inside it.
        /// </summary>
        public DateTime EndeZeitpunkt => EndeDatum.AddDays(1);

        public DateTime StartDatum { get; protected set; }

        public abstract DateTime? ZeitDatenstand { get; }

        public int BreitePixelPerDay
        {
            // Both the getter and the setter clamp to the range from Monat_klein's minimum to ten
            // times Stunde_groß's minimum, so a stored value outside that range is still read back
            // clamped.
            get => Math.Min(Math.Max(Zeitanzeigemodus.Monat_klein.MinPixelPerDay, PlantafelEinstellungen.BreitePixelPerDay), Zeitanzeigemodus.Stunde_groß.MinPixelPerDay * 10);
            set => PlantafelEinstellungen.BreitePixelPerDay = Math.Min(Math.Max(Zeitanzeigemodus.Monat_klein.MinPixelPerDay, value), Zeitanzeigemodus.Stunde_groß.MinPixelPerDay * 10);
        }

        /// <summary>
        /// Item heights derive from the row height: ZeilenHöhe 20 gives 60 here and (int)(20 * 0.2)
        /// = 4 for MetaObjektHöhe.
        /// </summary>
        public virtual int DatenObjektHöhe => ZeilenHöhe * 3;

        public int KollisionVersatz
        {
            get => PlantafelDimensionEinstellungen.KollisionVersatz;
            set => PlantafelDimensionEinstellungen.KollisionVersatz = value;
        }

        public int LevelVersatz
        {
            get => PlantafelDimensionEinstellungen.LevelVersatz;
            set => PlantafelDimensionEinstellungen.LevelVersatz = value;
        }

        public virtual int MetaObjektHöhe => (int)(ZeilenHöhe * 0.2);

        public virtual int RandHöhe => 4;

        public int ZeilenHöhe
        {
            get => PlantafelDimensionEinstellungen.ZeilenHöhe;
            set => PlantafelDimensionEinstellungen.ZeilenHöhe = value;
        }

        public abstract bool Editiermodus { get; }

        public abstract bool DatenGeladen { get; }

        public abstract bool ErlaubePlanung(IFokusElement FokusElement, out string FehlerMeldung);

        public abstract void FilterDimensionElemente();

        /// <summary>
        /// Sets both message collections to null. FokusObjekt.HasMeldung copes with that, but
        /// DatenObjekt.GetToolTip needs InitMeldungen to have run again.
        /// </summary>
        public virtual void EntladeDaten()
        {
            PlantafelFokus.Init();
            MeldungenHervorgehoben = null;
            MeldungenGefiltert = null;
        }

        public abstract void InitZeitDimension();

        public abstract void LadeDaten(Daten.IProgressDialog ProgressManager);

        public abstract IEnumerable<IDatenElement> LadeDatenElemente();

        public abstract IEnumerable<EnumWrapper> LadeDimensionBeschreibungen(PlantafelDimension PlantafelDimension);

        public abstract IEnumerable<IDimensionElement> LadeDimensionElemente(PlantafelDimension PlantafelDimension);

        public abstract IEnumerable<Meldung> LadeMeldungen();

        public virtual void InitMeldungen()
        {
            // A message is kept only if all three tests pass: its priority bit is set in
            // MeldungPrioritätFilterung, bit 2^Typ is set in MeldungTypFilterung (Typ 3 needs bit
            // value 8), and its focus element is not filtered out.
            MeldungenGefiltert = LadeMeldungen().Where(w => (PlantafelEinstellungen.MeldungPrioritätFilterung & w.Priorität.Bit) == w.Priorität.Bit && (PlantafelEinstellungen.MeldungTypFilterung & (int)Math.Pow(2, w.Typ)) == (int)Math.Pow(2, w.Typ) && !PlantafelTools.FokusElementIsAusgefiltert(w.BetroffenesFokusElement, this)).ToList();
            // Highlighted are the data elements affected by any kept message above Info priority.
            // Each call builds a new set object, and FokusObjekt compares this object to notice
            // the change.
            MeldungenHervorgehoben = MeldungenGefiltert.Where(w => w.Priorität != MeldungPriorität.Info).SelectMany(s => s.BetroffeneDatenElemente).Distinct().ToHashSet();
        }

        public DateTime Offset2Zeit(int OffsetX)
        {
            // The mapping is linear: with 48 pixels per day, OffsetX 12 gives StartDatum plus 6
            // hours.
            var result = StartDatum.AddDays((double)OffsetX / BreitePixelPerDay);
            // DateTime arithmetic ignores daylight-saving shifts. When the result and StartDatum
            // fall on different sides of a shift, an hour is added or subtracted here, and
            // Zeit2Offset applies the opposite correction so the two conversions mirror each
            // other.
            if (StartDatum.IsDaylightSavingTime() != result.IsDaylightSavingTime())
            {
                // An hour is added when the result is later than StartDatum and in daylight time,
                // or earlier and outside it. The other two cases subtract the hour.
                if (result.IsDaylightSavingTime() == (result > StartDatum))
                {
                    result = result.AddHours(1);
                }
                else
                {
                    result = result.AddHours(-1);
                }
            }
            return result;
        }

        public void SpeichereEinstellungen()
        {
            // Saves the general settings first, then the settings of every dimension in the
            // dictionary, not only the current one.
            PlantafelEinstellungen.Save();
            foreach (var PlantafelDimensionEinstellungen in PlantafelDimensionEinstellungenDictionary.Values)
            {
                PlantafelDimensionEinstellungen.Save();
            }
        }

        public int Zeit2Offset(DateTime Zeit)
        {
            if (StartDatum.IsDaylightSavingTime() != Zeit.IsDaylightSavingTime())
            {
                if (Zeit.IsDaylightSavingTime() == (Zeit > StartDatum))
                {
                    Zeit = Zeit.AddHours(-1);
                }
                else
                {
                    Zeit = Zeit.AddHours(1);
                }

            }
            // Rounds halves away from zero: at 24 pixels per day, 30 minutes after StartDatum is
            // 0.5 pixels and becomes 1.
            return (int)Math.Round(BreitePixelPerDay * (Zeit - StartDatum).TotalDays, MidpointRounding.AwayFromZero);
        }
    }
}
