/*
 * Combines IDatensatz and IDatabaseRow with settable Bezeichnung and Nummer, so implementers must
 * satisfy all three contracts.
 */
using System.Windows.Forms;
using DatabaseLibrary;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.PositionenUndCollections;

namespace PPS
{
    public interface IMaterialInterface:DatabaseLibrary.Base.IDatensatz, IDatabaseRow
    {
        string Bezeichnung { get; set; }
        string Nummer { get; set; }
    }
}
