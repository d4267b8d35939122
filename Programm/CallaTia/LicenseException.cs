using System;
namespace CallaTia
{
    /// <summary>
    /// Fehler bei der Lizenzprüfung.
    /// </summary>
    public class LicenseException : ApplicationException
    {
        /// <summary>
        /// Erstellt eine Ausnahme bei der Lizenzprüfung.
        /// </summary>
        /// <param name="Lzt">Lizenztyp der den Fehler verursacht.</param>
        public LicenseException(CallaTia.Basis.LizenzTyp Lzt) : this(Lzt, null)
        {
        }

        /// <summary>
        /// Erstellt eine Ausnahme bei der Lizenzprüfung.
        /// </summary>
        /// <param name="Lzt">Lizenztyp der den Fehler verursacht.</param>
        /// <param name="Code">(Optional) Zusätzlicher Fehlercode.</param>
        public LicenseException(CallaTia.Basis.LizenzTyp Lzt, string Code)
        {
            // Constructing this exception shows the missing-licence message box right away, so
            // creating one without throwing it still shows the message to the user.
            LizenzMsgBox.KeineLizenz_MsgBox(Lzt, Code);
        }
        public LicenseException(CallaTia.Basis.LizenzTyp[] Lzt, string Code)
        {
            // Only the first requested licence type is reported; an empty array throws
            // IndexOutOfRangeException here.
            LizenzMsgBox.KeineLizenz_MsgBox(Lzt[0], Code);
        }
    }
}
