/*
 * Exception for a value with a unit that is too large to store in the database; the parameterless
 * constructor uses a translated default message.
 */
using System;
using WindowsControlLibrary.Globalization;

namespace Daten.Einheiten
{
    #region Exceptions für Operatoren

    public class WertEinheitNotValidDBException : ApplicationException
    {
        public WertEinheitNotValidDBException() : base(Sprachtools.Translate("Die Werteinheit kann nicht in der Datenbank gespeichert werden, da deren Wert zu groß ist. Auch ein Umrechnen in eine größere Einheit ist nicht möglich.")) { }

        public WertEinheitNotValidDBException(string MSG) : base(MSG) { }
    }
    #endregion
}
