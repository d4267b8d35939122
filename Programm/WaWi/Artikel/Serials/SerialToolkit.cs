using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Serials
{
    //------------------------------------
    //
    // ********* Vorgabencontainer ********
    //
    //------------------------------------
    public sealed class SerialToolkit
    {
        //Konstanten

        /// <summary>
        /// Konstante dient zum unterbinden der EKP-Abfrage bzgl. der Abbuchung auf Lager
        /// </summary>
        public const decimal IgnoreEKP = -1M;
    }

    //---------------------------------------
    //
    // ********* userinterface ************
    //
    //----------------------------------------

    public class SerialVorgabe : EnumWrapper
    {
        // Standardkonstanten für Serials
        public static SerialVorgabe Keine = new SerialVorgabe(0, Sprachtools.Translate("Keine"));
        /// <summary>
        /// The IDs 0, 1 and 2 are the stored values; changing one changes the meaning of saved
        /// settings. The display text is translated once when the class is first used.
        /// </summary>
        public static SerialVorgabe Hochzählen = new SerialVorgabe(1, Sprachtools.Translate("Hochzählen"));
        public static SerialVorgabe Addon = new SerialVorgabe(2, Sprachtools.Translate("Add-on"));

        /// <summary>
        /// Private so only the instances declared here exist; GetValues and GetByID find them
        /// through the base class.
        /// </summary>
        private SerialVorgabe(int Val, string Bez) : base(Val, Bez)
        {
        }

        /// <summary>
        /// Gibt eine Auflistung der Werte zurück
        /// </summary>
        public static SerialVorgabe[] GetValues()
        {
            return (SerialVorgabe[])EnumWrapper.GetValues(typeof(SerialVorgabe));
        }

        /// <summary>
        /// Gibt den Wert zur angegebenen ID zurück        
        /// </summary>
        public static SerialVorgabe GetByID(int Val)
        {
            return (SerialVorgabe)EnumWrapper.GetByID(typeof(SerialVorgabe), Val);
        }
    }

    /// <summary>
    /// Same pattern as for serials, with an extra option 3 "Feststellen" that serials lack.
    /// </summary>
    public class ChargenVorgabe : EnumWrapper
    {
        // Standardkonstanten für Chargen
        public static readonly ChargenVorgabe Keine = new ChargenVorgabe(0, Sprachtools.Translate("Keine"));
        public static readonly ChargenVorgabe Hochzählen = new ChargenVorgabe(1, Sprachtools.Translate("Hochzählen"));
        public static readonly ChargenVorgabe Addon = new ChargenVorgabe(2, Sprachtools.Translate("Add-on"));
        /// <summary>
        /// ID 3 exists only for batches and drawing numbers; GetByID on the serial type has no
        /// value for it.
        /// </summary>
        public static readonly ChargenVorgabe Feststellen = new ChargenVorgabe(3, Sprachtools.Translate("Feststellen"));

        private ChargenVorgabe(int Val, string Bez) : base(Val, Bez)
        {
        }

        /// <summary>
        /// Gibt eine Auflistung der Werte zurück
        /// </summary>
        public static ChargenVorgabe[] GetValues()
        {
            return (ChargenVorgabe[])EnumWrapper.GetValues(typeof(ChargenVorgabe));
        }

        /// <summary>
        /// Gibt den Wert zur angegebenen ID zurück        
        /// </summary>
        public static ChargenVorgabe GetByID(int Val)
        {
            return (ChargenVorgabe)EnumWrapper.GetByID(typeof(ChargenVorgabe), Val);
        }
    }

    /// <summary>
    /// Same IDs and texts as for batches; the types are separate, so values of one cannot be used
    /// for another.
    /// </summary>
    public class ZeichnungsnummerVorgabe : EnumWrapper
    {
        // Standardkonstanten für Zeichnungsnummern
        public static readonly ZeichnungsnummerVorgabe Keine = new ZeichnungsnummerVorgabe(0, Sprachtools.Translate("Keine"));
        public static readonly ZeichnungsnummerVorgabe Hochzählen = new ZeichnungsnummerVorgabe(1, Sprachtools.Translate("Hochzählen"));
        public static readonly ZeichnungsnummerVorgabe Addon = new ZeichnungsnummerVorgabe(2, Sprachtools.Translate("Add-on"));
        public static readonly ZeichnungsnummerVorgabe Feststellen = new ZeichnungsnummerVorgabe(3, Sprachtools.Translate("Feststellen"));

        private ZeichnungsnummerVorgabe(int Val, string Bez) : base(Val, Bez)
        {
        }

        /// <summary>
        /// Gibt eine Auflistung der Werte zurück
        /// </summary>
        public static ZeichnungsnummerVorgabe[] GetValues()
        {
            return (ZeichnungsnummerVorgabe[])EnumWrapper.GetValues(typeof(ZeichnungsnummerVorgabe));
        }

        /// <summary>
        /// Gibt den Wert zur angegebenen ID zurück        
        /// </summary>
        public static ZeichnungsnummerVorgabe GetByID(int Val)
        {
            return (ZeichnungsnummerVorgabe)EnumWrapper.GetByID(typeof(ZeichnungsnummerVorgabe), Val);
        }
    }
}
