using DatabaseLibrary.Base;

namespace FormularModul
{
    /// <summary>
    /// Bearbeitungsstand eines Eintrags der Schnelldruck-Einrichtung (eine Zeile in druckerparam): die Einrichtung
    /// schreibt die Zeile selbst über ihre Tabelle, dieser Datensatz hält nur fest, ob er neu und ob er geändert ist.
    /// </summary>
    public class FormularDatensatz : IDatensatz
    {
        /// <summary>Die Zeile hat ihre ID in der Tabelle der Einrichtung; hier gibt es keine.</summary>
        public int ID => -1;

        public bool IsNew { get; private set; }

        public bool Modified { get; private set; }

        /// <summary>Beginnt einen neuen, noch ungeänderten Eintrag.</summary>
        public void New()
        {
            IsNew = true;
            Modified = false;
        }

        public void SetModified() => Modified = true;

        /// <summary>Nach dem Schreiben der Zeile: nichts mehr zu speichern.</summary>
        public void ModifiedRückgängig() => Modified = false;

        /// <summary>Der Eintrag wird gespeichert und ist danach nicht mehr neu.</summary>
        public void Save() => IsNew = false;

        public void Verwerfen() => Modified = false;

        /// <summary>Der Eintrag ist gelöscht: weder neu noch geändert.</summary>
        public void Löschen()
        {
            IsNew = false;
            Modified = false;
        }

        void IDatensatz.Discard() => Verwerfen();

        void IDatensatz.Delete() => Löschen();
    }
}
