/*
 * Provides the payment methods as the only instances of an EnumWrapper subclass, with IDs 0 to 10,
 * captions translated once at type initialization. GetByID turns the stored eZahlungsart number
 * back into an instance. Two helpers group the methods: IstZahlungskarte covers the card kinds and
 * IstÜberweisung the transfer kinds.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace FiBuModul.Base
{
    /// <summary>
    /// Zahlungsart eines Belegs, offenen Postens oder Geschäftspartners (Spalte eZahlungsart).
    /// </summary>
    public class ZahlungsArt : EnumWrapper
    {
        private ZahlungsArt(int ID, string Bez) : base(ID, Bez)
        {
        }

        public static ZahlungsArt GetByID(int Val)
        {
            return (ZahlungsArt)EnumWrapper.GetByID(typeof(ZahlungsArt), Val);
        }

        public static ZahlungsArt[] GetValues()
        {
            return (ZahlungsArt[])EnumWrapper.GetValues(typeof(ZahlungsArt));
        }

        /// <summary>
        /// Kein has ID 0, so a stored 0 maps to Keine. Neither helper below counts it.
        /// </summary>
        public static readonly ZahlungsArt Kein = new ZahlungsArt(0, Sprachtools.Translate("Keine"));

        public static readonly ZahlungsArt Bar = new ZahlungsArt(1, Sprachtools.Translate("Bar"));

        public static readonly ZahlungsArt Überweisung = new ZahlungsArt(2, Sprachtools.Translate("SEPA-Überweisung"));

        /// <summary>
        /// Lastschrift, Bar and Scheck belong to neither group, so both helpers return false for
        /// them.
        /// </summary>
        public static readonly ZahlungsArt Lastschrift = new ZahlungsArt(3, Sprachtools.Translate("Lastschrift"));

        public static readonly ZahlungsArt Scheck = new ZahlungsArt(4, Sprachtools.Translate("Scheck"));

        public static readonly ZahlungsArt Banküberweisung = new ZahlungsArt(5, Sprachtools.Translate("Banküberweisung"));

        public static readonly ZahlungsArt EC_Karte = new ZahlungsArt(6, Sprachtools.Translate("EC-Karte"));

        public static readonly ZahlungsArt Kreditkarte = new ZahlungsArt(7, Sprachtools.Translate("Kreditkarte"));

        public static readonly ZahlungsArt Debitkarte = new ZahlungsArt(8, Sprachtools.Translate("Debitkarte"));

        public static readonly ZahlungsArt Auslandsüberweisung = new ZahlungsArt(9, Sprachtools.Translate("Auslandsüberweisung"));

        public static readonly ZahlungsArt InternationaleÜberweisung = new ZahlungsArt(10, Sprachtools.Translate("Internationale Überweisung"));

        /// <summary>
        /// Zahlung mit einer Karte (EC-, Kredit- oder Debitkarte)?
        /// </summary>
        public static bool IstZahlungskarte(ZahlungsArt Art)
        {
            // Compares against the three card instances. GetByID(7) yields Kreditkarte and gives
            // true, while GetByID(3), Lastschrift, gives false.
            return Art == EC_Karte || Art == Kreditkarte || Art == Debitkarte;
        }

        /// <summary>
        /// Zahlung durch Überweisung (SEPA, Bank, Ausland oder international)?
        /// </summary>
        public static bool IstÜberweisung(ZahlungsArt Art)
        {
            // Compares against the four transfer instances with IDs 2, 5, 9 and 10. For example,
            // GetByID(9) yields Auslandsüberweisung and gives true, while GetByID(6), EC_Karte,
            // gives false.
            return Art == Überweisung || Art == Banküberweisung || Art == Auslandsüberweisung || Art == InternationaleÜberweisung;
        }
    }
}
