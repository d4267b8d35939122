/*
 * Adds settable Nummer, Bezeichnung and BeschreibungRTF strings to the IDatensatz and IDatabaseRow
 * contracts, so any implementing position is also a database record with these three texts.
 */
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PPS.Planung.Technologien;







namespace PPS
{
    /// <summary>
    /// Interface to accommodate Materialtechposition and Eigenleistungposition
    /// </summary>

    public interface ITechnologiePositionInterface:IDatensatz, IDatabaseRow
    {
        string Nummer
        { get; set; }

        string Bezeichnung
        { get; set; }
        string BeschreibungRTF
        { get; set; }
    }
}
