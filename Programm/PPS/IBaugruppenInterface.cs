/*
 * Exposes read-only Bezeichnung and Nummer, so implementers need supply no setters.
 */
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary.SpecialControls.Einheiten;


namespace PPS
{
    public interface IBaugruppenInterface
    {
  
            string Bezeichnung
        { get; }
  
            string Nummer
        { get; }
    }
}
