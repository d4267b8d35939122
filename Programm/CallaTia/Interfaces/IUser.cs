using DatabaseLibrary;

namespace CallaTia.Interfaces
{
    /// <summary>
    /// Der angemeldete Benutzer, wie ihn die Lizenzverwaltung kennt (<see cref="Lizenzen.InitUser"/>).
    /// </summary>
    public interface IUser
    {
        DbConnection Datenbankverbindung { get; }

        string Username { get; }

        int ID { get; }

        /// <summary>Die ID der Verbindung in der Tabelle dbverbindungen.</summary>
        int VerbindungsID { get; }
    }
}
