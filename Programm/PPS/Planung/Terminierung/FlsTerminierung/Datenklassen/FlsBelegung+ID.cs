/*
 * Creates an FlsBelegung and attaches it to its FlsFapAg: the ID-taking constructor resolves the
 * parent via GetArbeitsgang and registers itself, while the other draws a fresh negative ID from
 * the planning board, so the entry counts as new.
 */
using System.Collections.Generic;
using WindowsControlLibrary.BaseControls.PlantafelControl;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen
{
    public partial class FlsBelegung : DatabaseLibrary.Base.IDatensatz, DatabaseLibrary.IDatabaseRow, IDatenElement, IFokusElement
    {
        private DatabaseLibrary.DbConnection dbConn => DatabaseLibrary.DbConnection.Current;
        public Dictionary<long, FlsZuordnung> flsZuordnungList = new Dictionary<long, FlsZuordnung>();
        public FlsBelegung(FlsAuftrag FlsAuftrag, long FlsBelegungID, int FapAgID, int TechPosID)
        {
            ID = FlsBelegungID;
            Parent = FlsAuftrag.GetArbeitsgang(FapAgID, TechPosID, true, true);
            Parent.AddBelegung(this);
            // Only new (negative-ID) entries are flagged, so the board knows unsaved data exists.
            if (IsNew) SetModified();
        }
        public FlsBelegung(FlsAuftrag FlsAuftrag, int FapAgID, int TechPosID, string AgNummer)
            : this(FlsAuftrag, FlsAuftrag.FlsPlantafel.NextNegativUniqueID(), FapAgID, TechPosID)
        { }
    }
}
