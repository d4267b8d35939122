/*
 * Defines a person's contact data as an abstract base. The name parts default to empty strings
 * through virtual getters that subclasses may override. The address, e-mail and phone, fax and
 * mobile values must be supplied by every subclass, and the communication values are writable.
 */
using System.Windows.Forms;
using WindowsControlLibrary.AnschriftControls;

namespace WindowsControlLibrary.Interfaces.Personen
{
    public abstract class Kontaktdaten
    {
        /// <summary>
        /// The default-empty getters let a subclass that has no such field leave it unoverridden
        /// and still return a non-null value.
        /// </summary>
        public virtual string Funktion
        {
            get
            { return ""; }
        }

        public virtual string Nachname
        {
            get
            { return ""; }
        }

        public virtual string Nummer
        {
            get
            { return ""; }
        }

        public virtual string Titel
        {
            get
            { return ""; }
        }

        public virtual string Vorname
        {
            get
            { return ""; }
        }

        /// <summary>
        /// Read-only here, so callers cannot replace the address object through this type.
        /// </summary>
        public abstract Anschrift Anschrift
        {
            get;
        }

        public abstract string Email
        {
            get;
            set;
        }

        /// <summary>
        /// Each number property is paired with a separate property ending in Vorw.
        /// </summary>
        public abstract string Fax
        {
            get;
            set;
        }

        public abstract string FaxVorw
        {
            get;
            set;
        }

        public abstract string Mobil
        {
            get;
            set;
        }

        public abstract string MobilVorw
        {
            get;
            set;
        }

        public abstract string Telefon
        {
            get;
            set;
        }

        public abstract string TelefonVorw
        {
            get;
            set;
        }

        /// <summary>
        /// Abstract and read-only, so each subclass supplies its own full-name text.
        /// </summary>
        public abstract string VollName
        {
            get;
        }
    }
}
