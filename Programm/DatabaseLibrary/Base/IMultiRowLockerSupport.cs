namespace DatabaseLibrary.Base
{
    /**
     * Grundsätzlich meint "IMultiRowLocker", dass auch Locks auf MultiRow-Datenbankzeilen vergeben werden können, also dass mehrere Zeilen dieser Tabelle an einer definierten Stelle (z.B. Form + Control) und mit einer definierten Funktion (z.B. Bearbeiten, Inaktivsetzen, ...) gelocked werden können.
     **/

    /// <summary>
    /// Damit sind alle Klassen gemeint, die IMultiRowLocker implementieren (z.B. DataList). Diese Interface kann somit zur Übergabe des IMultiRowLocker zum XXX Control genutzt werden<br/><br/>
    /// z.B. zweistufige Konstruktion:<br/>
    /// kunden.Beleg.kunde.IMultiRowLocker = new _KundenTabelle();<br/>
    /// dEdKunden.IMultiRowLocker = kunden.Beleg.kunde.IMultiRowLocker;<br/><br/>
    /// Achtung: IMultiRowLocker ist prinzipiell keine Instanz, wird aber von z.B. DataList genutzt, um die dazugehörigen Methoden zu erhalten
    /// </summary>
    public interface IMultiRowLockerSupport
    {
        /// <summary>
        /// Gibt liest den übergebenen IMultiRowLocker aus
        /// </summary>
        /// <returns>der übergebene IMultiRowLocker</returns>
        IMultiRowLocker GetMultiRowLocker();

        /// <summary>
        /// Setzt den übergebenen IMultiRowLocker, welcher für LockControls (z.B. dEdKunden) in der Folge zum Locken genutzt wird
        /// </summary>
        /// <param name="MRL">ist der zu übergebende IMultiRowLocker</param>
        void SetMultiRowLocker(IMultiRowLocker MRL);
    }
}
