/*
 * Defines a fixed set of four shift deviation kinds as static instances of an enum-like wrapper
 * class. Each instance has a numeric ID, a translated label and a translated description. Lookup
 * by ID and listing all values go through the base class's type-based helpers, and the results are
 * cast back to this type.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;

namespace Mgmt.Kalender
{
    public  class AbweichungTyp : EnumWrapper
    {
        public string Beschreibung { get; set; }
        /// <summary>
        /// Gibt an, ob der Tag keine Schichten anfallen (dann ist Spanne vermutlich: 00:00 bis 23:59) bzw
        /// die gesamte Schicht stattfindet
        /// </summary>
        public bool GanzeSchicht => this == FreierTag || this == Arbeitstag;
        /// <summary>
        /// The constructor is private, so the four static fields below are the only instances
        /// created.
        /// </summary>
        private AbweichungTyp(int Val, string Bez, string Beschreibung) : base(Val, Bez)
        {
            this.Beschreibung = Beschreibung;
        }
        public static AbweichungTyp GetByID(int Val)
        {
            // Casts the base helper's result.
            return (AbweichungTyp)GetByID(typeof(AbweichungTyp), Val);
        }
        public static AbweichungTyp[] GetValues()
        {
            return (AbweichungTyp[])GetValues(typeof(AbweichungTyp));
        }
        /// <summary>
        /// Labels and descriptions are translated once, when the static fields are initialised.
        /// </summary>
        public static readonly AbweichungTyp FreierTag = new AbweichungTyp(1, Sprachtools.Translate("Freier Tag"), Sprachtools.Translate("Die gesamte Schicht fällt aus"));
        public static readonly AbweichungTyp Arbeitstag = new AbweichungTyp(2, Sprachtools.Translate("Arbeitstag"), Sprachtools.Translate("Die gesamte Schicht findet statt, auch wenn regulär kein Arbeitstag vorliegt, sondern z. B. ein Feiertag oder eine inaktive Schicht"));
        public static readonly AbweichungTyp MehrArbeit = new AbweichungTyp(3, Sprachtools.Translate("Mehr Arbeit"), Sprachtools.Translate("Zusätzliche Arbeit, sofern es sich um einen Arbeitstag handelt"));
        public static readonly AbweichungTyp WenigerArbeit = new AbweichungTyp(4, Sprachtools.Translate("Weniger Arbeit"), Sprachtools.Translate("Weniger Arbeit, sofern es sich um einen Arbeitstag handelt"));
    }
}
