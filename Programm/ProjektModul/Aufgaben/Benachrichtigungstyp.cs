/*
 * Lists the notification kinds as EnumWrapper instances, each with an ID, a translated label and
 * an ImageIndex fixed at construction. The private constructor keeps these eight as the only
 * values.
 */
namespace ProjektModul.Aufgaben {
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Globalization;

    public class Benachrichtigungstyp : EnumWrapper {

        public static readonly Benachrichtigungstyp Erinnerung = new Benachrichtigungstyp(0, Sprachtools.Translate("Erinnerung"), 8);
        /// <summary>
        /// Both reminder kinds, Erinnerung and ErinnerungTerminVerpasst, use ImageIndex 8.
        /// </summary>
        public static readonly Benachrichtigungstyp ErinnerungTerminVerpasst = new Benachrichtigungstyp(1, Sprachtools.Translate("Termin verpasst"), 8);
        public static readonly Benachrichtigungstyp Einladung = new Benachrichtigungstyp(2, Sprachtools.Translate("Einladung"), 2);
        /// <summary>
        /// The three invitation kinds share the label Einladung and differ only by ID and
        /// ImageIndex (2, 3 and 4), so the label alone cannot tell them apart.
        /// </summary>
        public static readonly Benachrichtigungstyp EinladungAngenommen = new Benachrichtigungstyp(3, Sprachtools.Translate("Einladung"), 3);
        public static readonly Benachrichtigungstyp EinladungAbgelehnt = new Benachrichtigungstyp(4, Sprachtools.Translate("Einladung"), 4);
        public static readonly Benachrichtigungstyp Kommentar = new Benachrichtigungstyp(5, Sprachtools.Translate("Kommentar"), 7);
        public static readonly Benachrichtigungstyp Aufgabe = new Benachrichtigungstyp(6, Sprachtools.Translate("Aufgabe"), 5);
        public static readonly Benachrichtigungstyp Angebot = new Benachrichtigungstyp(7, Sprachtools.Translate("Angebotswiedervorlage"), 1);

        public int ImageIndex { get; }

        private Benachrichtigungstyp(int Val, string Bez, int ImageIndex) : base(Val, Bez) {
            this.ImageIndex = ImageIndex;
        }
    }
}
