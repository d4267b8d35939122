/*
 * Validates a stock-in request before it is booked, and checks that any required serial, batch or
 * drawing numbers are present. CheckEinlagernArguments throws for conditions that block the
 * booking. It only sends messages for soft limits such as maximum stock, location capacity or a
 * running inventory. Its result is the LagerVariante for the location and variant.
 * CheckNummernpflichtigeLeo runs independently and throws as soon as a required number is missing.
 */
using System;
using System.Windows.Forms;

using Daten;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Serials;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Lagerverwaltung
{
    public sealed partial class Lagerverwaltung
    {
        /// <summary>
        /// The warnings are raised before the lock, quantity and reservation checks, so one call
        /// can show messages and still throw afterwards.
        /// </summary>
        static LagerVariante CheckEinlagernArguments(Variante Artikel, LagerPlatz LagerPlatz, decimal Menge, Bewegungsobjekt Bewegungsobjekt)
        {
            if (LagerPlatz == null)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Sie müssen ein Ziellager für '{0}' ({1}) festlegen.", Artikel.Bezeichnung, Artikel.Artikelnummer));

            // Warehouse and area locks block the booking only while the static LagersperreAktiv is
            // true; otherwise a locked location passes.
            if (LagerPlatz.LagerSperre && LagersperreAktiv == true)
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Das Lager ist gesperrt!\nEs dürfen keine Lagerbewegungen stattfinden!\nArtikelNr.: {0} Lager: {1}",
                                                            Artikel.Artikelnummer, LagerPlatz.LagerBereich.Lager));
            }

            if (LagerPlatz.LagerBereichSperre && LagersperreAktiv == true)
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Lagerbereich ist gesperrt!\nEs dürfen keine Lagerbewegungen stattfinden!\nArtikelNr.: {0} Lager: {1}",
                                                            Artikel.Artikelnummer, LagerPlatz.LagerBereich));
            }


            // The location's stock record for this variant supplies Bestand, Max, Inventursperre
            // and Gesperrt for the checks that follow.
            var LagerVariante = GetLagerVariante(LagerPlatz, Artikel);

            // A Max of 0 means no maximum is checked. With Bestand 8, Menge 5 and Max 10, the sum
            // 13 exceeds 10 and a warning is sent, but the booking continues. Terminal_PPS users
            // never get this or the next two warnings.
            if (LagerVariante.Max != 0 && LagerVariante.Bestand + Menge > LagerVariante.Max
                && User.Current.Benutzertyp != Benutzertyp.Terminal_PPS)
            {
                VerweisManager.SendMessage(Sprachtools.Translate("Achtung: Der Lagerbestand des Artikels '{0}' ({1}) befindet sich über dem Maximum.",
                                            Artikel.Bezeichnung, Artikel.Artikelnummer));


            }

            if (LagerPlatz.Kapazität != 0 && LagerPlatz.Artikel != null
                && User.Current.Benutzertyp != Benutzertyp.Terminal_PPS)
            {
                // The overage is based on the stock of the variant assigned to the location, not
                // the incoming one. For example, stock 40 plus Menge 15 against Kapazität 50 gives
                // 5, shown as 5.0000.
                var ÜBerMenge = LagerPlatz.BestandFürVariante(LagerPlatz.Artikel.VariantenID) + Menge - LagerPlatz.Kapazität;
                if (ÜBerMenge > 0)
                {
                    VerweisManager.SendMessage(Sprachtools.Translate("Achtung: Die Lagerplatzkapazität wird überschritten!\r\n\r\nArtikel-Nr.: {0}\r\nArtikel-Bez.: {1}\r\nLagerplatz-Nr.: {2}\r\nLagerplatz-Bez.: {3}\r\nÜbermenge: {4:N4}",
                                                     Artikel.Artikelnummer, Artikel.Bezeichnung, LagerPlatz.FullNumber, LagerPlatz.FullName, ÜBerMenge));

                }


            }
            if (Lagerverwaltung.inventurmeldunganzeigen && LagerVariante.Inventursperre == true && Bewegungsobjekt.Bewegungsbereich != Lagerhistory.Bewegungsbereich.Inventur
                && User.Current.Benutzertyp != Benutzertyp.Terminal_PPS)
            {
                // Clearing the static flag first means later calls skip this warning while the
                // flag stays false.
                Lagerverwaltung.inventurmeldunganzeigen = false;
                VerweisManager.SendMessage(Sprachtools.Translate("Der Artikel '{0}' (in dem angegebenen Lager) befindet sich gerade in der Inventur. Es kann zu Fehlern bei der Zählung kommen.", Artikel.Bezeichnung));
            }

            // A per-variant lock also only applies while LagersperreAktiv is true.
            if (LagerVariante.Gesperrt && LagersperreAktiv == true)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Aktion kann nicht ausgeführt werden, da das Lager für den Artikel '{0}' ({1}) gesperrt wurde.", Artikel.Bezeichnung, Artikel.Artikelnummer));

            // Zero or negative quantities are rejected unless the base article allows negative
            // stock, in which case they pass unchecked.
            if (Menge <= 0 && !Artikel.BasisArtikel.NegativbestandZulassen)
                throw new ArgumentOutOfRangeException(Sprachtools.Translate("Die Menge für den Artikel '{0}' ({1}) muss größer 0 sein.", Artikel.Bezeichnung, Artikel.Artikelnummer));

            // The reservation rule applies only to base articles with location management. A
            // location with no assigned article accepts any variant.
            if (Artikel.BasisArtikel.LagerplatzFührung && LagerPlatz.Artikel != null && LagerPlatz.Artikel.ID != Artikel.ID)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Sie können den Artikel '{0}' ({1}) nicht in diesen Lagerplatz einlagern, da er bereits für einen anderen Artikel reserviert ist.", Artikel.Bezeichnung, Artikel.Artikelnummer));

            return LagerVariante;
        }


        /// <summary>
        /// Each of the three number types is required only when its management mode is
        /// LagerPlusVerkauf. The first missing number throws.
        /// </summary>
        static void CheckNummernpflichtigeLeo(Variante Artikel, ILagerObjekt LagerObjekt, Option Option = Option.Normal)
        {
            // When undoing without a stock object, nothing is checked. In normal mode a null
            // object fails any required number.
            if (LagerObjekt == null && Option == Option.Rückgängig)
                return;

            var Basisartikel = Artikel.BasisArtikel;

            if (Basisartikel.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf)
            {
                // A serial that is null, empty or only whitespace counts as missing; the same test
                // applies to batch and drawing numbers below.
                if (LagerObjekt == null || String.IsNullOrEmpty(LagerObjekt.Serial) || LagerObjekt.Serial.TrimEnd() == "")
                    throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Artikel '{0} {1}' benötigt eine Eingabe von Seriennummern.", Artikel.Artikelnummer, Artikel.Bezeichnung));
            }

            if (Basisartikel.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf)
            {
                if (LagerObjekt == null || String.IsNullOrEmpty(LagerObjekt.Charge) || LagerObjekt.Charge.TrimEnd() == "")
                    throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Artikel '{0} {1}' benötigt eine Eingabe von Chargennummern.", Artikel.Artikelnummer, Artikel.Bezeichnung));
            }

            if (Basisartikel.ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf)
            {
                if (LagerObjekt == null || String.IsNullOrEmpty(LagerObjekt.Zeichnungsnummer) || LagerObjekt.Zeichnungsnummer.TrimEnd() == "")
                    throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Artikel '{0} {1}' benötigt eine Eingabe von Zeichnungsnummern.", Artikel.Artikelnummer, Artikel.Bezeichnung));
            }
        }
    }
}
