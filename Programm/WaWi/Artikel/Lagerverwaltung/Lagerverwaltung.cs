/*
 * Removes stock for an article object through a static entry point. It first resolves the storage
 * place. For an order turned into a goods receipt, it swaps the standard default place for the
 * article's origin place. A reversal becomes a stock entry of the same quantity, and every other
 * option goes to Aus_Um_lagern. That call writes the accumulated purchase price of the removal
 * back into the article object.
 */
using WindowsControlLibrary.Belege;
using DatabaseLibrary;
using WaWi.Artikel;
using WaWi.Geschäftspartner;
using WaWi.Belege.Serials;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Belege;
using System.Windows.Forms;


namespace WaWi.Artikel.Lagerverwaltung
{
    /// <summary>
    /// Neue Lagerverwaltung
    /// 
    /// Bündelt Ein-, Um- und Auslagerungen
    /// </summary>
    public sealed partial class Lagerverwaltung
    {
        /// <summary>
        /// Definiert welche Lagerbestandswarnungen zurückgegeben werden
        /// Keine
        /// </summary>
        public const int KEINEMELDUNG = 0;
        /// <summary>
        /// Unter Mindestbestand
        /// </summary>
        public const int UNTERMINDESTBESTAND = 1;
        /// <summary>
        /// Unter Lagerbestand 0
        /// </summary>
        public const int UNTERNULLBESTAND = 2;
        /// <summary>
        /// Teilweise Entnahmen durchgeführt (für Stammartikel ohne Seriennummern)
        /// </summary>
        public const int TEILWEISEENTNAHME = 3;
        /// <summary>
        /// Kompletter Stück zu wenig im Lager (für Stammartikel ohne Seriennummern)
        /// </summary>
        public const int KEINEENTNAHME = 4;

        /// <summary>
        /// Backed by a static field, so a value set here is seen by every later caller in the
        /// process.
        /// </summary>
        public static bool LagerbestandsWarnungIgnorieren
        {
            get { return Lagerverwaltung.lagerbestandsWarnungIgnorieren; }
            set { lagerbestandsWarnungIgnorieren = value; }
        }

        /// <summary>
        /// The private constructor blocks outside instantiation, so the class is reached only
        /// through its static members.
        /// </summary>
        private Lagerverwaltung(){}
        /// <summary>
        /// Same as the main overload, with the movement type fixed to LEOTyp.Bestand.
        /// </summary>
        public static int Aus_lagern_AO(ArtikelObjekt AO, EinkaufDaten EinkaufDaten, Bewegungsobjekt Bewegungsobjekt, WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner, Option Option, ZephirDate MHD, Lagerhaltungsstrategien LHS, bool Kardex = false)
        {
            return Aus_lagern_AO(AO, EinkaufDaten, Bewegungsobjekt, Geschäftspartner, Option, LEOTyp.Bestand, MHD, LHS, Kardex);
        }
        public static int Aus_lagern_AO(ArtikelObjekt AO, EinkaufDaten EinkaufDaten, Bewegungsobjekt Bewegungsobjekt, WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner, Option Option, LEOTyp LeoTyp, ZephirDate MHD, Lagerhaltungsstrategien LHS, bool Kardex = false)
        {
            LagerPlatz lp = BestimmeLagerplatz(AO, Bewegungsobjekt);

            // Both conditions are evaluated, since the operator is the non-short-circuit &. A null
            // place stays null here.
            if (Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Bestellung & Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Wareneingang)
            {
                if (lp != null && lp.ID == LagerManager.GetStandardLagerDefaultPlatz().ID)
                {
                    lp = AO.UrsprungsLagerPlatz;
                }
            }

            #region Rückgängig einlagern

            // Undoing a removal puts the quantity back at the resolved place instead of taking it
            // out.
            if (Option == Option.Rückgängig)
            {
                WaWi.Geschäftspartner.Geschäftspartner GP = null;
                bool istSservice = false;
                try
                {
                    istSservice = (AO.LagerplanungsObjekt != null && AO.LagerplanungsObjekt.Positionstyp == PositionsTyp.ServiceArtikel);

                    if (AO.LagerObjekt != null)
                        GP = AO.LagerObjekt.Geschäftspartner ?? Geschäftspartner;
                    else if (istSservice)
                        GP = Geschäftspartner;
                }
                catch
                {
                }

                // Only service articles pass on a partner. Without a planning object, the position
                // type falls back to PositionsTyp.Artikel.
                return Ein_lagern(AO.Artikel, lp, AO.LagerObjekt, AO.LagerplanungsObjekt == null ? PositionsTyp.Artikel : AO.LagerplanungsObjekt.Positionstyp, EinkaufDaten, Bewegungsobjekt, AO.Menge, istSservice ? GP : null, Option, LeoTyp, false, false, MHD, LHS, Kardex);
            }

            #endregion

            // Passes null as the second place. The out argument fills AO.KummulierterEKPentnahme.
            return Aus_Um_lagern(AO.Artikel, lp, null, AO.LagerObjekt, EinkaufDaten, AO.LagerplanungsObjekt == null ? PositionsTyp.Artikel : AO.LagerplanungsObjekt.Positionstyp, Bewegungsobjekt, AO.Menge, Geschäftspartner, Option, out AO.KummulierterEKPentnahme, LeoTyp, false, false, MHD, LHS, Kardex, true);
        }

        /// <summary>
        /// Tries the places in order: the single object's own place, then the predecessor
        /// position's place, then the origin place, then AO.LagerPlatz, then the standard storage
        /// for bill-of-materials positions. The result can still be null. Example: with no
        /// predecessor place, no chaotic storage and no origin flag, lp is null and falls back to
        /// AO.LagerPlatz.
        /// </summary>
        private static LagerPlatz BestimmeLagerplatz(ArtikelObjekt AO, Bewegungsobjekt Bewegungsobjekt)
        {
            LagerPlatz lp;
            if (AO.LagerObjekt is WaWi.Stückliste.SingleObject)
                lp = (AO.LagerObjekt as WaWi.Stückliste.SingleObject).Lagerplatz;
            else if (AO.LagerObjekt is IPositionsEinzelObjekt_Ex)
                lp = ((AO.LagerObjekt as IPositionsEinzelObjekt_Ex).LagerplatzVgPos == null && WaWiEinrichtung.GetEinrichtung().ChaotischeLagerführung) || AO.UrsprungslagerplatzVerwenden ? AO.UrsprungsLagerPlatz : (AO.LagerObjekt as IPositionsEinzelObjekt_Ex).LagerplatzVgPos;
            else
                lp = AO.UrsprungsLagerPlatz;

            //KOL-Einlagerungen 
            if (AO.UrsprungsLagerPlatz == (LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager)) && Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Bewegungsanzeige)
            {
                // Customer consignment moves booked as movement notices keep the origin place,
                // overriding every earlier choice.
                lp = AO.UrsprungsLagerPlatz;
            }

            if (lp == null)
            {
                lp = AO.LagerPlatz;
                if (lp == null && AO.LagerplanungsObjekt is WaWi.Stückliste.StücklistenPosition)
                    lp = LagerEinrichtung.GetEinrichtung().Standardlager;
            }

            return lp;
        }
    }
}
