/*
 * Defines the fixed set of search fields offered for customer catalog lookups, as EnumWrapper
 * instances that pair a numeric ID with a translated label. GetByID and GetValues delegate to the
 * base class lookup by type.
 */
using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Kundenkatalog
{
    public class KundenkatalogSuchfeld : EnumWrapper
    {
        /// <summary>
        /// IDs run 0, 1, 2 and then 4 to 9, with 3 unused, so they are not contiguous. Labels are
        /// translated once, when the static fields are initialized.
        /// </summary>
        public static readonly KundenkatalogSuchfeld Alle = new(0, Sprachtools.Translate("Alle Felder"));
        public static readonly KundenkatalogSuchfeld KundenartikelNr
            = new(1, Sprachtools.Translate("Hersteller Art.-Nr."));

        public static readonly KundenkatalogSuchfeld Bezeichnung1und2
            = new(2, Sprachtools.Translate("Bezeichnung"));

        public static readonly KundenkatalogSuchfeld KundenNr
            = new(4, Sprachtools.Translate("Kundennummer"));

        public static readonly KundenkatalogSuchfeld KundenBezeichnung
           = new(5, Sprachtools.Translate("Kunde"));

        public static readonly KundenkatalogSuchfeld ArtikelNr
            = new(6, Sprachtools.Translate("Art.-Nummer"));

        public static readonly KundenkatalogSuchfeld ArtikelBezeichnung
           = new(7, Sprachtools.Translate("Art.-Bezeichnung"));


        public static readonly KundenkatalogSuchfeld ArtikelMatchcode
              = new(8, Sprachtools.Translate("Matchcode"));
        public static readonly KundenkatalogSuchfeld ArtikelZN
            = new(9, Sprachtools.Translate("Zeichnungsnummer"));

        /// <summary>
        /// The private constructor limits the instances to the static fields declared above.
        /// </summary>
        private KundenkatalogSuchfeld(int ID, string Bez) : base(ID, Bez) { }


        /// <summary>
        /// Gibt die Instanz mit der angegebenen Index-ID zurück
        /// </summary>
        /// <param name="Val">Index-ID des enums</param>
        /// <returns><see cref="KundenkatalogSuchfeld"/></returns>
        public static KundenkatalogSuchfeld GetByID(int Val) => (KundenkatalogSuchfeld)GetByID(typeof(KundenkatalogSuchfeld), Val);

        /// <summary>
        /// Gibt alle Instanzen des enums zurück
        /// </summary>
        /// <returns><see cref="KundenkatalogSuchfeld"/>[]</returns>
        public static KundenkatalogSuchfeld[] GetValues() => (KundenkatalogSuchfeld[])GetValues(typeof(KundenkatalogSuchfeld));
    }
}
