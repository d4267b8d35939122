/*
 * Represents a customer business partner on top of the shared Geschäftspartner base, always
 * passing the customer partner type to the base constructors. QueryEditmode locks the record
 * through rowLocker first and only then reloads it. A lock conflict becomes an
 * ApplicationException that names the user holding the lock. KundeLaden turns a customer number
 * into a record ID with a scalar query.
 */
using System;
using FiBuModul.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary;

namespace WaWi.Geschäftspartner
{
    public class Kunde : Geschäftspartner
    {
        public Kunde() : base(GeschäftspartnerTyp.Kunde) { }
        public Kunde(int KundenID) : base(KundenID, GeschäftspartnerTyp.Kunde) { }
        /// <summary>
        /// Öffnet und verriegelt den Datensatz des Kunden.
        /// </summary>
        /// <exception cref="EditmodeFailedException">Falls der Kunde nicht verriegelt werden kann.</exception>
        public override bool QueryEditmode()
        {
            try
            {
                // The reload happens only after the lock succeeds, so editing starts from the row
                // as it is stored once locked.
                if (rowLocker.QueryEditmode())
                {
                    Load(ID, GeschäftspartnerTyp.Kunde);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (EditmodeFailedException ex)
            {
                // The message is built from the partner type name and the full name of the locking
                // user. The original exception is not passed on as the inner exception.
                throw new ApplicationException(Sprachtools.Translate("Der {0} kann nicht bearbeitet werden da er bereits von {1} bearbeitet wird", geschäftspartnerTyp.Bezeichnung, ex.User.VollName));
            }
        }

        public static Kunde KundeLaden(int kundennummer)
        {
            // Filtering on eTyp as well as Nummer keeps a partner of another type with the same
            // number from matching.
            object o = DbConnection.Current.getScalar("SELECT KundenID FROM kunden WHERE Nummer=" + kundennummer.ToString() + " AND eTyp=" + ((int)GeschäftspartnerTyp.Kunde).ToString());
            // When no row matches, a Kunde built with ID -1 is returned, so this method never
            // returns null.
            if (o != null)
            {
                return new Kunde(Convert.ToInt32(o));
            }
            else
                return new Kunde(-1);
        }
        public override FiBuModul.Base.GeschäftspartnerTyp Typ
        {
            get
            {
                return GeschäftspartnerTyp.Kunde;
            }
        }
    }
}
