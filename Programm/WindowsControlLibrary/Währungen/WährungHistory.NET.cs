/*
 * Builds a History for a Währung from the Waehrung table and the WaehrungID and HistoryID columns
 * of Waehrunghistoryzuordnung.
 */
using DatabaseLibrary.Base;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using Fenvito.Dal.Schema;

namespace WindowsControlLibrary.Währungen
{
    public class WährungHistory: History
    {
        /// <summary>
        /// A new TableDefinition is built on each access, so the name is translated anew every
        /// time.
        /// </summary>
        private static TableDefinition WährungEntityParams => 
            new(Tables.Waehrung, Sprachtools.Translate("Währung"));

        public WährungHistory(Währung Währung):
            base(Währung, WährungEntityParams, Tables.Waehrunghistoryzuordnung.WaehrungID, Tables.Waehrunghistoryzuordnung.HistoryID)
        {
        }
    }
}
