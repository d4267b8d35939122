/*
 * Holds one record type of a supplier catalog: its definition text, an information text and an ID,
 * all set once by the constructor and kept in public fields without any checks.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Lieferantenkatalog
{
    /// <summary>
    /// Ein Eintrag in einem Lieferantenkatalog, wird von einem Array verwaltet
    /// </summary>
    public class DatenSatztyp
    {
        #region Fields

        public String Satztypdefinition;
        public String Information;
        public int ID;

        #endregion Fields

        #region Constructors

        public DatenSatztyp(string Satztypdefinition, string Information, int ID)
        {
          this.Satztypdefinition = Satztypdefinition;
          this.Information = Information;
          this.ID = ID;
        }

        #endregion Constructors
    }
}
