using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Planung.Technologien.Verantwortungsbereich
{
    /// <summary>
    /// Enum für StatusVerantwortungsbereich.
    /// </summary>
    public class StatusVerantwortungsBereich : EnumWrapper
    {
        /// <summary>
        /// Only the two static instances below exist; the private constructor prevents any other
        /// status value.
        /// </summary>
        private StatusVerantwortungsBereich(int val, string bez) : base(val, bez, null) { }
        /// <summary>
        /// Liefert alle mögl. StatusVerantwortungsBereich
        /// </summary>
        /// <returns></returns>
        public static StatusVerantwortungsBereich[] GetValues()
        {
            // Returns the registered instances of this wrapper, so it yields Unfertig and
            // Abgeschlossen.
            return (StatusVerantwortungsBereich[])EnumWrapper.GetValues(typeof(StatusVerantwortungsBereich));
        }
        /// <summary>
        /// Gibt den mit der jeweiligen ID verknüpften Wert zurück.
        /// </summary>
        /// <param name="val">Die ID</param>
        /// <returns></returns>
        public static new StatusVerantwortungsBereich GetByID(int val)
        {
            // The id is the value stored in the eStatus column: 0 for open, 1 for finished.
            return (StatusVerantwortungsBereich)EnumWrapper.GetByID(typeof(StatusVerantwortungsBereich), val);
        }

        /// <summary>
        /// Eigenschaft für ein unfertiges Verantwortungsbereich.
        /// </summary>
        public static StatusVerantwortungsBereich Unfertig = new StatusVerantwortungsBereich(0, Sprachtools.Translate("nicht abgeschlossen"));
        /// <summary>
        /// Eigenschaft für abgeschlossen.
        /// </summary>
        public static StatusVerantwortungsBereich Abgeschlossen = new StatusVerantwortungsBereich(1, Sprachtools.Translate("abgeschlossen"));
    }
}
