/*
 * Holds one user login as an IUser: the constructor copies each argument into a matching get-only
 * property. Nothing is validated or converted, so null strings or a null Mandant are stored as
 * given, and the values cannot change after construction.
 */
using System;
using CallaTia.Interfaces;
using DatabaseLibrary;

namespace CallaTia.Benutzerverwaltung
{
    /// <summary>
    /// Die Angaben einer Benutzeranmeldung, die der Lizenzverwaltung übergeben werden.
    /// </summary>
    public class User2 : IUser
    {
        public User2(DbConnection Datenbankverbindung, string Username, int ID, int VerbindungsID, DateTime LoginTime,
            IMandant Mandant, string IP, string Host)
        {
            this.Datenbankverbindung = Datenbankverbindung;
            this.Username = Username;
            this.ID = ID;
            this.VerbindungsID = VerbindungsID;
            this.LoginTime = LoginTime;
            this.Mandant = Mandant;
            this.IP = IP;
            this.Host = Host;
        }

        /// <summary>
        /// The connection is only referenced here; this class neither opens nor closes it.
        /// </summary>
        public DbConnection Datenbankverbindung { get; }

        public string Username { get; }

        public int ID { get; }

        public int VerbindungsID { get; }

        public DateTime LoginTime { get; }

        public IMandant Mandant { get; }

        public string IP { get; }

        public string Host { get; }
    }
}
