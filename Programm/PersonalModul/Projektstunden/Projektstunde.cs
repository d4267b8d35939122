using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;

namespace PersonalModul.Projektstunden
{
    /// <summary>
    /// Beschreibt eine Projektstunde einer Projektressource
    /// </summary>
    public class Projektstunde : Datensatz
    {

        /// <summary>
        /// Speichert die beanspruchten Stunden
        /// </summary>
        private decimal stunden;

        /// <summary>
        /// Liefert oder legt das Datum fest, an dem die Projektstunden angefallen sind.
        /// </summary>
        public DateTime Datum { get; set; } = DbConnection.Current.GetDate();

        /// <summary>
        /// Liefert oder legt die Bemerkung zur Projektstunde fest
        /// </summary>
        public string Bemerkungen { get; set; } = "";

        /// <summary>
        /// Liefert die Tabellendefinition der Datenbanktabelle auf welche die Datensatz-Klasse verweist.
        /// </summary>
        public override TableDefinition TableDefinition { get; } = new TableDefinition("Projektstunden", "ProjektstundenID", Sprachtools.Translate("Projektstunde"));


        /// <summary>
        /// Erstellt eine neue Instanz von Projektstunde mit Angabe der zugrunde liegende Projektressource. 
        /// </summary>
        /// <param name="Ressource">Die zugrunde liegende Projektressource</param>
        public Projektstunde(Projektressource Ressource) : base(null)
        {
            // Null is refused before anything else, because the next lines register this instance
            // in the resource's list and would fail there.
            if (Ressource == null) { throw new ArgumentNullException("ressource"); }
            this.Ressource = Ressource;
            // The hour adds itself to its resource, so the resource's IstStunden includes it as
            // soon as it is constructed, even before it is saved.
            this.Ressource.Projektstunden.Add(this);
        }

        /// <summary>
        /// Erstellt eine neue Instanz von Projektstunde mit Angabe der zugrunde liegende Projektressource. 
        /// Es wird die Id und die Eigenschaften des übergebenen DataReaders verwendet (Aus der Datenbank).
        /// </summary>
        /// <param name="Ressource">Die zugrunde liegende Projektressource.</param>
        /// <param name="RD">Der DataReader aus der Datenbank.</param>
        internal Projektstunde(Projektressource Ressource, IDataReaderEx RD) : base(RD, RD.GetInt32("ProjektstundenID"))
        {
            // Load relies on this constructor to attach each loaded hour to its resource; it
            // builds no list of its own.
            if (Ressource == null) { throw new ArgumentNullException("ressource"); }
            this.Ressource = Ressource;
            this.Ressource.Projektstunden.Add(this);
        }

        /// <summary>
        /// Liefert die zugrunde liegende Projektressource.
        /// </summary>
        public Projektressource Ressource { get; }

        /// <summary>
        /// Liefert oder legt fest ob die Projektstunde berechnet/verrechnet wurde.
        /// </summary>
        public bool Berechnet { get; set; }

        /// <summary>
        /// Liefert die beanspruchte Zeit in Stunden.
        /// </summary>
        public decimal IstStunden
        {
            get
            {
                return this.stunden;
            }
            set
            {
                // Zero and negative values are refused, so every hour booked through this setter
                // adds a positive amount to the resource's IstStunden.
                if (value <= 0) { throw new ArgumentException(Sprachtools.Translate("Stunden dürfen nicht null oder negativ sein.")); }
                this.stunden = value;
            }
        }

        /// <summary>
        /// Liefert die SQL-Parameter mit denen die Daten des Datensatz an die DatabaseDataCollection übergeben werden.
        /// </summary>
        /// <returns>Ein Array mit SQL-Parametern</returns>
        protected override Parameter[] GetSaveParameter()
        {
            // The resource object itself is passed as the parameter for ProjektRessourcenID, not
            // its ID.
            return new Parameter[] {
                new Parameter("aBemerkungen", this.Bemerkungen),
                new Parameter("dateDatum", this.Datum),
                new Parameter("fpStunden", this.IstStunden),
                new Parameter("ProjektRessourcenID", this.Ressource),
                new Parameter("bBerechnet", this.Berechnet)
            };
        }
        /// <summary>
        /// Lädt die Felder des Datensatzes aus dem DataReader. Diese Methode wird vom Konstruktor aufgerufen.
        /// </summary>
        /// <param name="RD">Der DataReader aus der Datenbank.</param>
        protected override void LoadFieldsRaw(IDataReaderEx RD)
        {
            this.Bemerkungen = RD.GetString("aBemerkungen");
            this.Datum = RD.GetDateTime("dateDatum");
            // The backing field is written directly, so values from the database skip the check in
            // the setter that refuses zero or negative hours.
            this.stunden = RD.GetDecimal("fpStunden");
            this.Berechnet = RD.GetBoolean("bBerechnet");
        }

        /// <summary>
        /// Wird von Datensatz.Delete aufgerufen wenn der Datensatz erfolgreich aus der Datenbank gelöscht wurde.
        /// Enthält den Programmcode der zum Löschen des Datensatzes aus einer Liste o.ä. benötigt wird.
        /// </summary>
        protected override void DeletePost()
        {
            // This runs only after the row has been deleted, so the resource's IstStunden drops
            // only when the database delete has gone through.
            this.Ressource.Projektstunden.Remove(this);
        }
    }

}
