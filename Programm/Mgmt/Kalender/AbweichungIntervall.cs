/*
 * Defines a closed set of recurrence intervals for deviations as EnumWrapper values. Each value
 * pairs an integer code from 0 to 5 with a translated short label and a translated longer
 * description. The constructor is private, so the six static fields are the only instances. The
 * texts are translated once, when the static fields are first initialized.
 */
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Base;

namespace Mgmt.Kalender

{
    public class AbweichungIntervall : EnumWrapper

    {
        /// <summary>
        /// Longer translated explanation shown alongside the short label that is passed to the base
        /// class as Bez.
        /// </summary>
        public string Beschreibung { get; set; }


        /// <summary>
        /// Val is the stored integer code and Bez the short label, both handed to EnumWrapper; only
        /// the description is kept here.
        /// </summary>
        private AbweichungIntervall(int Val, string Bez, string Beschreibung) : base(Val, Bez)

        {
            this.Beschreibung = Beschreibung;
        }


        /// <summary>
        /// Nur an einem Tag
        /// </summary>
        public static AbweichungIntervall Einmalig = new AbweichungIntervall(0, Sprachtools.Translate("Einmalig"),
            Sprachtools.Translate("Nur an einem Tag"));

        public static AbweichungIntervall Täglich = new AbweichungIntervall(1, Sprachtools.Translate("Täglich"),
            Sprachtools.Translate("Jeden Tag"));

        public static AbweichungIntervall Wöchentlich =
            new AbweichungIntervall(2, Sprachtools.Translate("Wöchentlich"),
                Sprachtools.Translate("Wöchentlich am selben Wochentag"));

        public static AbweichungIntervall MonatlichMonatstag = new AbweichungIntervall(3,
            Sprachtools.Translate("Monatlich (Monatstag)"),
            Sprachtools.Translate("Monatlich am selben Monatstag"));

        /// <summary>
        /// Counts only Monday to Friday and leaves out public holidays, as the translated
        /// description states.
        /// </summary>
        public static AbweichungIntervall MonatlichArbeitstag =
            new AbweichungIntervall(4, Sprachtools.Translate("Monatlich (Arbeitstag)"),
                Sprachtools.Translate(
                    "Monatlich am selben Arbeitstag (als Arbeitstage gelten Mo - Fr ausschließlich Feiertage)"));

        public static AbweichungIntervall Jährlich = new AbweichungIntervall(5, Sprachtools.Translate("Jährlich"),
            Sprachtools.Translate("Jährlich am selben Tag"));
    }
}
