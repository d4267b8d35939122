/*
 * Wraps one ERiC return buffer. The constructor allocates it, Inhalt reads its current content as
 * an ANSI string on each get, and Dispose frees it, keeping the library's return code in Fehler.
 */
using System;
using System.Runtime.InteropServices;

namespace PeriodenAbschluss.Elster
{
  /// <summary>
  /// Zusammenfassung für EricPuffer.
  /// </summary>
  public class EricPuffer
  {
    public int Fehler= 0;
    string inhalt;
    
    public EricPuffer()
    {
      Handle = ERiC_Modul.EricRueckgabepufferErzeugen();
    }

    IntPtr handle;
    public  IntPtr Handle{
      get{
        return handle;
      }
      set{
        handle = value;
      }
    }
    
    public string Inhalt
    {
      get
      {
        // Each get overwrites any value given through the setter.
        inhalt = Marshal.PtrToStringAnsi(ERiC_Modul.EricRueckgabepufferInhalt(this.Handle));
        return inhalt;
      }
      set
      {
        inhalt = value;
      }
    }
       
    public void Dispose(){
      Fehler = ERiC_Modul.EricRueckgabepufferFreigeben(this.Handle);
    }
  }
}
