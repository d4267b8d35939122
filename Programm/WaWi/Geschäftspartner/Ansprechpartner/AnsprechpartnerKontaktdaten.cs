/*
 * Adapts a contact person to the Kontaktdaten base type by forwarding each overridden member to
 * the wrapped Ansprechpartner. Address, full name, last name, first name and function are
 * read-only pass-throughs. The phone, fax, mobile and e-mail properties also assign straight to
 * the wrapped object's properties. Nothing is cached in this class, so every read reflects the
 * contact's current values.
 */
using WindowsControlLibrary.Interfaces.Personen;
using WindowsControlLibrary.AnschriftControls;

namespace WaWi.Geschäftspartner.Ansprechpartner
{
    public class AnsprechpartnerKontaktdaten : Kontaktdaten
    {
        /// <summary>
        /// The wrapped contact, set once by the constructor and read on every property access; a
        /// null argument is not rejected and only fails with a NullReferenceException when a member
        /// is first used.
        /// </summary>
        private Ansprechpartner gp;

        public AnsprechpartnerKontaktdaten(Ansprechpartner gp)
        {
            this.gp = gp;
        }

        public override Anschrift Anschrift
        {
            get { return gp.Anschrift; }
        }

        public override string VollName
        {
            get { return gp.VollName; }
        }

        public override string Nachname
        {
            get { return gp.Nachname; }
        }

        public override string Vorname
        {
            get { return gp.Vorname; }
        }


        public override string Funktion
        {
            get { return gp.Funktion; }
            
        }

        public override string Telefon
        {
            get
            {
                return gp.Telefon;
            }
            set
            {
                gp.Telefon = value;
            }
        }

        /// <summary>
        /// The base member TelefonVorw maps to the contact's Vorw property, while the fax and
        /// mobile prefixes map to FaxVorw and HandyVorw.
        /// </summary>
        public override string TelefonVorw
        {
            get
            {
                return gp.Vorw;
            }
            set
            {
                gp.Vorw = value;
            }
        }

        public override string Fax
        {
            get
            {
                return gp.Fax;
            }
            set
            {
                gp.Fax = value;
            }
        }

        public override string FaxVorw
        {
            get
            {
                return gp.FaxVorw;
            }
            set
            {
                gp.FaxVorw = value;
            }
        }

        /// <summary>
        /// Mobil is backed by the contact's Handy member, and MobilVorw below by HandyVorw.
        /// </summary>
        public override string Mobil
        {
            get
            {
                return gp.Handy;
            }
            set
            {
                gp.Handy = value;
            }
        }

        public override string MobilVorw
        {
            get
            {
                return gp.HandyVorw;
            }
            set
            {
                gp.HandyVorw = value;
            }
        }

        public override string Email
        {
            get
            {
                return gp.EMail;
            }
            set
            {
                gp.EMail = value;
            }
        }
    }
}
