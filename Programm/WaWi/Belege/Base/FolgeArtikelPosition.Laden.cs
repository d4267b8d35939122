/*
 * Reads a follow-up article position and works out its delivery address and default delivery
 * deadline. Lieferanschriftladen uses a fixed address from the document or the predecessor
 * document, depending on the document type. Otherwise it falls back to the order position's
 * address, adding the chosen address to the document's address list when needed.
 * LieferfristVoreinstellung builds a default date from the document date plus a number of days.
 * Load copies one data record into the fields and then clamps the dependent quantities to the
 * position quantity.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DatabaseLibrary;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WaWi.Belege.Base
{
	public partial class FolgeArtikelPosition : IArtikelPosition, ILagerplanung
    {
        public Lieferanschrift Lieferanschriftladen()
        {
            // For delivery notes, a nonzero fixed address ID on the document is returned at once
            // and the document's address list is left untouched.
            if (beleg.BelegTyp == BelegTyp.Lieferschein)
            {
                int fixeLieferanschriftID;
                if ((fixeLieferanschriftID = beleg.FixeLieferanschriftID) != 0)
                {
                    return beleg.GetLieferanschriftFromID(fixeLieferanschriftID);
                }
            }
            else if (beleg.BelegTyp == BelegTyp.VerkaufLieferscheinAbwicklung)
            {
                // Any exception in this block is caught and ignored, so control falls through to
                // the order-position fallback below.
                try
                {
                    // The address comes from the document of the predecessor position, not from
                    // this position's own document.
                    IBeleg vorgängerBeleg = VorgängerPosition.Beleg;
                    int fixeLieferanschriftID = vorgängerBeleg.FixeLieferanschriftID;
                    if (fixeLieferanschriftID != 0)
                    {
                        Lieferanschrift lieferanschrift = vorgängerBeleg.GetLieferanschriftFromID(fixeLieferanschriftID);
                        // The address is added only when no entry in the list matches it by
                        // IstGleich, so repeated positions with the same address do not add
                        // duplicates; it is returned either way.
                        if (Beleg.Lieferanschriften.Where((Lieferanschrift lt) => lt.IstGleich(lieferanschrift)).Count() == 0)
                        {
                            Beleg.Lieferanschriften.Add(lieferanschrift);
                        }
                        return lieferanschrift;
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
            // Fallback path: the order position first loads its document-dependent values from its
            // own document, so that its Lieferanschrift is set before being read.
            BasisArtikelPosition basisArtikelPosition = BestellungsPosition;
            basisArtikelPosition.BelegAbhängigeWerteLaden(BestellungsPosition.Beleg);
            // The address is added only if it is non-null and not already in the list; for
            // delivery notes it is added only while the list is empty. The returned address may be
            // null.
            if (basisArtikelPosition.Lieferanschrift != null && !Beleg.Lieferanschriften.Contains(basisArtikelPosition.Lieferanschrift) && (Beleg.BelegTyp != BelegTyp.Lieferschein || Beleg.Lieferanschriften.Count == 0))
            {
                Beleg.Lieferanschriften.Add(basisArtikelPosition.Lieferanschrift);
            }
            return basisArtikelPosition.Lieferanschrift;
        }

        /// <summary>
        /// The first matching rule wins: the business partner's nonzero LieferfristTage, then the
        /// configured sales or purchase deadline. Example: with a document date plus
        /// LieferfristTage 10, the result is ten days later. Null is returned when no rule applies.
        /// </summary>
        private ZephirDate LieferfristVoreinstellung()
        {
            if (beleg.Geschäftspartner != null && beleg.Geschäftspartner.LieferfristTage != 0)
            {
                return beleg.BelegDatum.AddDays(beleg.Geschäftspartner.LieferfristTage);
            }
            if (BelegTypen.IstVerkaufbeleg(beleg.BelegTyp))
            {
                return beleg.BelegDatum.AddDays(WawiEinrichtung.Lieferfrist);
            }
            if (BelegTypen.IstEinkaufbeleg(beleg.BelegTyp))
            {
                // Purchase documents use Einlagerungsfrist when EinlagerungErzeugen is set,
                // otherwise EKLieferfrist.
                return beleg.BelegDatum.AddDays(beleg.EinlagerungErzeugen ? WawiEinrichtung.Einlagerungsfrist : WawiEinrichtung.EKLieferfrist);
            }
            return null;
        }

        public virtual void Load(IDataRecordEx RD)
        {
            id = RD.GetInt32("EinkaufArtikelPositionenID");
            vorgängerPositionID = DbConnection.DBToInt(RD["VorgaengerPositionID"]);
            bestellungsPositionID = DbConnection.DBToInt(RD["BestellungArtikelPositionenID"]);
            belegID = RD.GetInt32("belegID");
            bestellungID = RD.GetInt32("BestellungID");
            vorgängerBelegID = RD.GetNullsafeInt("VgBelegID", 0);
            belegPosition = RD.GetInt32("BelegPosition");
            posMengeImHB = RD.GetDecimal("fpPosMengeImHB");
            abgerufeneMenge = RD.GetDecimal("fpAbgerufeneMenge");
            abschlagMenge = RD.GetNullsafeDecimal("fpAbschlagMenge");
            überlieferungsmenge = RD.GetNullsafeDecimal("fpueberlieferungmenge");
            retoureMenge = RD.GetDecimal("fpRetoureMenge");
            inRechnung = RD.GetDecimal("fpInRechnung");
            rechnungsrestGeändert = RD.GetBoolean("bRechnungsrestGeandert");
            maxMenge = RD.GetDecimal("fpMaxMenge");
            menge = RD.GetDecimal("fpMenge");
            ab2reMenge = RD.GetNullsafeDecimal("fpAb2ReMenge");
            stSchlID = RD.GetInt32("SteuerschluesselID");
            sammelkontoEKID = RD.GetNullsafeInt("SammelkontoEK", 0);
            sammelkontoVKID = RD.GetNullsafeInt("SammelkontoVK", 0);
            kostenkontoID = DbConnection.DBToInt(RD["KostenkontoID"]);
            lieferantenrabatt = RD.GetDecimal("fpEKRabatt");
            vkpreis = RD.GetDecimal("fpVKPreis");
            ekp = RD.GetDecimal("fpEKP");
            rabatt = RD.GetDecimal("fpRabatt");
            rohertrag = RD.GetDecimal("fpRohertrag");
            einzelpreis = RD.GetDecimal("fpEinzelpreis");
            gesamtpreis = RD.GetDecimal("fpGesamtpreis");
            abschlagswert = RD.GetDecimal("fpAbschlagswert");
            gesamtpreisGaeb = RD.GetDecimal("fpGesamtpreisSchlussrechnung");
            vertreterID1 = RD.GetNullsafeInt("vertreterID1", 0);
            vertreterID2 = RD.GetNullsafeInt("vertreterID2", 0);
            prozentFürVertreter2 = RD.GetInt32("prozentfuervertreter2");
            lagerbebucht = RD.GetBoolean("bLagerbebucht");
            ArtikelDruckAnsicht = (ArtikelDruckAnsicht)RD.GetInt32("xArtikelDruckAnsicht");
            BelegPositionsNummer = RD.GetString("aBelegPositionsNummer");
            mhd = RD.GetZephirDate("dateMHD");
            kurzText = RD.GetString("aKurzText");
            langText = RD.GetString("aLangText");
            flnotiz = RD.GetString("aFlNotiz");
            artikelbezeichnungSprachvariante = RD.GetString("aArtikelbezeichnungSprache");
            artikelbezeichnung2Sprachvariante = RD.GetString("aArtikelbezeichnung2Sprache");
            // A null storage-place column becomes ID 0 before the lookup through LagerManager.
            ausgangslager = LagerManager.GetLagerPlatzEx(RD.GetNullsafeInt("AusgangslagerplatzID", 0));
            zielLager = LagerManager.GetLagerPlatzEx(RD.GetNullsafeInt("LagerPlatzID", 0));
            // menge is read before these lines, so each quantity is clamped into the range 0 to
            // menge. Example: abgerufeneMenge 12 with menge 10 becomes 10, and -1 becomes 0.
            abgerufeneMenge = FMath.Clamp(abgerufeneMenge, decimal.Zero, menge);
            retoureMenge = FMath.Clamp(retoureMenge, decimal.Zero, menge);
            inRechnung = FMath.Clamp(inRechnung, decimal.Zero, menge);
            // The value read above is assigned again through the Überlieferungsmenge property, so
            // the property setter runs with it.
            Überlieferungsmenge = überlieferungsmenge;
            istRetourePos = RD.GetNullsafeBoolean("bRetourePos");
            // A unit code of 0 is replaced with 19. Both weights take their unit from the
            // single-weight column fpEinzelGewichtWE.
            gewichtEinzel = WertEinheit.GetWertEinheit(RD.GetDecimal("fpEinzelGewicht"), (RD.GetInt32("fpEinzelGewichtWE") == 0) ? 19 : RD.GetInt32("fpEinzelGewichtWE"));
            gewichtGesamt = WertEinheit.GetWertEinheit(RD.GetDecimal("fpGesamtgewicht"), (RD.GetInt32("fpEinzelGewichtWE") == 0) ? 19 : RD.GetInt32("fpEinzelGewichtWE"));
            FälligkeitsDatum = RD.GetZephirDate("dateFaellig1");
            FälligkeitsDatum2 = RD.GetZephirDate("dateFaellig2");
            verknuepfteFolgeArtikelPositionID = RD.GetNullsafeInt("VerknuepfteEinkaufArtikelPositionID", 0);
        }
    }
}
