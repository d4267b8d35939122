/*
 * An exception whose constructors show the no-license message box for the given license type at
 * creation time; the array overload uses only its first entry.
 */
using System;
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Base;

namespace CallaTia
{
  public class LicenseException : ApplicationException
  {
    public LicenseException(LizenzTyp Lzt) : this(Lzt, null) { }
    public LicenseException(LizenzTyp Lzt, string Code)
    {
      LizenzMsgBox.KeineLizenz_MsgBox(Lzt, Code);
    }
    public LicenseException(LizenzTyp[] Lzt, string Code)
    {
      LizenzMsgBox.KeineLizenz_MsgBox(Lzt[0], Code);
    }
  }
}
