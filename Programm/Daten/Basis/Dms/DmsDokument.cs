using System;

namespace Daten.Basis.Dms
{
    /// <summary>
    /// Base class for a document exchanged with the DMS; DatensatzID and DmsID link it to the
    /// business record after import.
    /// </summary>
    public abstract class DmsDokument
    {

        #region construct

        public DmsDokument(string Dateiname)
        {
            this.Dateiname = Dateiname;
        } 

        #endregion

        /// <summary>
        /// The initializer runs before the constructor body, so a null file name passed in still
        /// ends up as null.
        /// </summary>
        public string Dateiname { get; set; } = String.Empty;

        public System.Drawing.Image Vorschau { get; set; }

        /// <summary>
        /// Die DatensatzID wird verwendet, um nach dem Import den Datensatz mit dem DmsDokument verknüpfen zu können. 
        /// </summary>
        public int DatensatzID { get; set; } = 0;

        /// <summary>
        /// Die DmsID wird verwendet, um nach dem Import den Datensatz mit dem DmsDokument verknüpfen zu können. Sie wird daher aus dem DS erzeugt. 
        /// </summary>
        public int DmsID { get; set; } = 0;

        /// <summary>
        /// Without an initializer this defaults to 0, the same as the other IDs when no follow-up
        /// document is set.
        /// </summary>
        public int FolgeDmsID { get; set; }

        public bool Gelöscht { get; set; }

        public bool IstGeändert { get; set; }
    }

}
