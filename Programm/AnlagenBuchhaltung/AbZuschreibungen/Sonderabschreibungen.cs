/*
 * Holds an amount plus type, date and reason as plain text for one special write-down. It has no
 * database access and no checks, and the strings are stored exactly as assigned.
 */
namespace AnlagenBuchhaltung.AbZuschreibungen
{
    public class Sonderabschreibungen
    {
        #region Fields
        private decimal betrag ;
        private string art ;
        /// <summary>
        /// The date is kept as a string; nothing here parses it or enforces a format.
        /// </summary>
        private string datum ;
        private string grund;
        #endregion
        #region Properties
        public decimal Betrag
        {
            get{return this.betrag ;}
            set{this.betrag = value ;}
        }
        public string Art
        {
            get{return this.art ;}
            set{this.art = value ;}
        }
        public string Datum
        {
            get{return this.datum ;}
            set{this.datum = value ;}
        }
        public string Grund
        {
            get{return this.grund ;}
            set{this.grund = value ;}
        }
        #endregion
    }
}
