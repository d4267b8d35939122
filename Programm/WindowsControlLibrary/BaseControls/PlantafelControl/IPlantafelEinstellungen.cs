/*
 * Board settings: row dimension, pixels per day, message priority and type filters, a read-only
 * row text filter, and Save.
 */
namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
    public interface IPlantafelEinstellungen
    {
        PlantafelDimension ZeilenDimension { get; set; }
                
        int BreitePixelPerDay { get; set; }

        int MeldungPrioritätFilterung { get; set; }

        int MeldungTypFilterung { get; set; }

        string ZeilenTextFilter { get; }

        void Save();
    }
}
