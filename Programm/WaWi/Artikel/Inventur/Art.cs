/*
 * Four inventory kinds as fixed instances of a generic enum wrapper, numbered 0 to 3, each with a
 * label translated when the static fields initialize.
 */
namespace WaWi.Artikel.Inventur
{
    public class Art : global::WindowsControlLibrary.Base.GenericEnumWrapper<Art>, global::WindowsControlLibrary.Base.IWrapper
    {
        public static readonly Art Normalinventur = Create(0, global::WindowsControlLibrary.Globalization.Sprachtools.Translate("Normalinventur"));
        public static readonly Art Nullinventur = Create(1, global::WindowsControlLibrary.Globalization.Sprachtools.Translate("Nullinventur"));
        public static readonly Art Bewertungsinventur = Create(2, global::WindowsControlLibrary.Globalization.Sprachtools.Translate("Bewertungsinventur"));
        public static readonly Art Lagerbuchung = Create(3, global::WindowsControlLibrary.Globalization.Sprachtools.Translate("Lagerbuchung"));
        #region IWrapper Member

        /// <summary>
        /// Both interface members read and write the inherited ID and Value, so callers holding
        /// IWrapper see the same values as the base class.
        /// </summary>
        int global::WindowsControlLibrary.Base.IWrapper.ID { get { return base.ID; } set { base.ID = value; } }

        string global::WindowsControlLibrary.Base.IWrapper.Value { get { return base.Value; } set { base.Value = value; } }   

        #endregion
    }
}
