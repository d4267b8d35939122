/*
 * Decides which tax key a booking carries, undoes the payment linked to a booking, and supplies
 * helpers for currency conversion, reversal lookups, demo limits, print flags and messages, as one
 * part of the partial Standardbuchung class. SteuerschlüsselPrüfen reads KontoSoll and KontoHaben
 * and writes the shared fields tmpSteuerschlüssel and tmpSteuerschlüsselArt. SteuerschlüsselSuche
 * picks a discount tax key for an open item and stores it on that item. ZahlungLöschen loads the
 * payment by ZahlungID or by a lookup on BuchungID, deletes or restores each allocated open item,
 * resets a linked document's payment state, then deletes or un-books the payment. WertAnzeigen and
 * WertEingeben convert amounts through Kurs in opposite directions when isFremdwährung is set, and
 * the static members work without an instance.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System.Runtime.CompilerServices;
using ReWeModul.Sitzung;
using System.Data;
using System.Text;
using System.Windows.Forms;
using CallaTia;
using WindowsControlLibrary;
using WindowsControlLibrary.Globalization;
using FiBuModul.FiBuEinrichtung;
using WindowsControlLibrary.Interfaces;

namespace ReWeModul.Buchung.Data
{
    public partial class Standardbuchung : ILockableDatensatz, WindowsControlLibrary.Interfaces.IStandardbuchung
    {
        /// <summary>
        /// Sets tmpSteuerschlüssel and tmpSteuerschlüsselArt from the pair of account kinds. A real
        /// key is taken only when one side is a Sachkonto whose Funktion is Mehrwertst or Vorst and
        /// the pairing fits; otherwise the NullSteuerschlüssel from FiBuParameter is used. The
        /// debit kind chooses the branch, and if it is neither Kunde, Lieferant nor Sachkonto, both
        /// fields keep their earlier values. Example: a Kunde debit against a Mehrwertst Sachkonto
        /// gives the credit account's key as Mehrwertsteuer, while the same debit against a Vorst
        /// account gives the null key.
        /// </summary>
        public void SteuerschlüsselPrüfen()
        {
            // Without both accounts nothing is decided, and the previous tmp values stay in place.
            if (KontoSoll == null || KontoHaben == null)
                return;
            if (KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Kunde)
            {
                // The KontoArt test comes first so the cast to SachKonto is only reached for a
                // Sachkonto; the && short-circuit makes this order matter.
                if (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Sachkonto &&  ((FiBuModul.Sachkonto.SachKonto)KontoHaben).Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst)
                {
                    tmpSteuerschlüssel = KontoHaben.Steuerschlüssel.ID;
                    tmpSteuerschlüsselArt = WindowsControlLibrary.Belege.SchlüsselArt.Mehrwertsteuer;
                }
                else
                {
                    tmpSteuerschlüssel = FiBuModul.FiBuEinrichtung.FiBuParameter.NullSteuerschlüssel.ID;
                    tmpSteuerschlüsselArt = WindowsControlLibrary.Belege.SchlüsselArt.NullSchlüssel;
                }
            }
            else
            if (KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Lieferant)
            {
                // Mirror of the customer case for suppliers: only a Vorst account on the credit
                // side yields a key, and a Mehrwertst account here falls to the null key.
                if (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Sachkonto && ((FiBuModul.Sachkonto.SachKonto)KontoHaben).Funktion == FiBuModul.Base.KontoFunktion.Vorst)
                {
                    tmpSteuerschlüssel = KontoHaben.Steuerschlüssel.ID;
                    tmpSteuerschlüsselArt = WindowsControlLibrary.Belege.SchlüsselArt.Vorsteuer;
                }
                else
                {
                    tmpSteuerschlüssel = FiBuModul.FiBuEinrichtung.FiBuParameter.NullSteuerschlüssel.ID;
                    tmpSteuerschlüsselArt = WindowsControlLibrary.Belege.SchlüsselArt.NullSchlüssel;
                }
            }
            else
            if (KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Sachkonto)
            {
                // Debit Sachkonto pairings are tried in order, and each match returns at once
                // because the null-key fallback at the end would otherwise overwrite the chosen
                // key.
                if (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Kunde && ((FiBuModul.Sachkonto.SachKonto)KontoSoll).Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst)
                {
                    tmpSteuerschlüssel = KontoSoll.Steuerschlüssel.ID;
                    tmpSteuerschlüsselArt = WindowsControlLibrary.Belege.SchlüsselArt.Mehrwertsteuer;
                    return;
                }
                // A debit Vorst account against a supplier passes on the debit account's key as
                // Vorsteuer.
                if (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Lieferant && ((FiBuModul.Sachkonto.SachKonto)KontoSoll).Funktion == FiBuModul.Base.KontoFunktion.Vorst)
                {
                    tmpSteuerschlüssel = KontoSoll.Steuerschlüssel.ID;
                    tmpSteuerschlüsselArt = WindowsControlLibrary.Belege.SchlüsselArt.Vorsteuer;
                    return;
                }
                // A Geldkonto debit against a credit tax account takes the credit account's key,
                // and that account's Funktion picks the kind; for example a bank debit against a
                // Vorst account gives Vorsteuer. A Geldkonto debit against any other Sachkonto
                // continues to the later checks.
                if (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Sachkonto && ((FiBuModul.Sachkonto.SachKonto)KontoSoll).Funktion == FiBuModul.Base.KontoFunktion.Geldkonto)
                {
                    if (((FiBuModul.Sachkonto.SachKonto)KontoHaben).Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst || ((FiBuModul.Sachkonto.SachKonto)KontoHaben).Funktion == FiBuModul.Base.KontoFunktion.Vorst)
                    {
                        tmpSteuerschlüssel = KontoHaben.Steuerschlüssel.ID;
                        tmpSteuerschlüsselArt = ((FiBuModul.Sachkonto.SachKonto)KontoHaben).Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst ? WindowsControlLibrary.Belege.SchlüsselArt.Mehrwertsteuer : WindowsControlLibrary.Belege.SchlüsselArt.Vorsteuer;
                        return;
                    }
                }
                // A credit cash account against a debit account with sales tax or input tax takes
                // the debit account's tax key.
                if (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Sachkonto && ((FiBuModul.Sachkonto.SachKonto)KontoHaben).Funktion == FiBuModul.Base.KontoFunktion.Geldkonto && (((FiBuModul.Sachkonto.SachKonto)KontoSoll).Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst || ((FiBuModul.Sachkonto.SachKonto)KontoSoll).Funktion == FiBuModul.Base.KontoFunktion.Vorst))
                {
                    tmpSteuerschlüssel = KontoSoll.Steuerschlüssel.ID;
                    tmpSteuerschlüsselArt = ((FiBuModul.Sachkonto.SachKonto)KontoSoll).Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst ? WindowsControlLibrary.Belege.SchlüsselArt.Mehrwertsteuer : WindowsControlLibrary.Belege.SchlüsselArt.Vorsteuer;
                    return;
                }
                // A KeineUmsatzbuchung credit account passes the debit account's key through when
                // the debit side is a tax account; otherwise checking continues.
                if (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Sachkonto && ((FiBuModul.Sachkonto.SachKonto)KontoHaben).Funktion == FiBuModul.Base.KontoFunktion.KeineUmsatzbuchung)
                {
                    if (((FiBuModul.Sachkonto.SachKonto)KontoSoll).Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst || ((FiBuModul.Sachkonto.SachKonto)KontoSoll).Funktion == FiBuModul.Base.KontoFunktion.Vorst)
                    {
                        tmpSteuerschlüssel = KontoSoll.Steuerschlüssel.ID;
                        tmpSteuerschlüsselArt = ((FiBuModul.Sachkonto.SachKonto)KontoSoll).Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst ? WindowsControlLibrary.Belege.SchlüsselArt.Mehrwertsteuer : WindowsControlLibrary.Belege.SchlüsselArt.Vorsteuer;
                        return;
                    }
                }
                // The reverse pairing: a KeineUmsatzbuchung debit account against a credit tax
                // account takes the credit account's key.
                if (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Sachkonto && ((FiBuModul.Sachkonto.SachKonto)KontoSoll).Funktion == FiBuModul.Base.KontoFunktion.KeineUmsatzbuchung)
                {
                    if (((FiBuModul.Sachkonto.SachKonto)KontoHaben).Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst || ((FiBuModul.Sachkonto.SachKonto)KontoHaben).Funktion == FiBuModul.Base.KontoFunktion.Vorst)
                    {
                        tmpSteuerschlüssel = KontoHaben.Steuerschlüssel.ID;
                        tmpSteuerschlüsselArt = ((FiBuModul.Sachkonto.SachKonto)KontoHaben).Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst ? WindowsControlLibrary.Belege.SchlüsselArt.Mehrwertsteuer : WindowsControlLibrary.Belege.SchlüsselArt.Vorsteuer;
                        return;
                    }
                }
                // Any Sachkonto debit pairing not matched above, for example two ordinary
                // Sachkonten, ends with the null key.
                tmpSteuerschlüssel = FiBuModul.FiBuEinrichtung.FiBuParameter.NullSteuerschlüssel.ID;
                tmpSteuerschlüsselArt = WindowsControlLibrary.Belege.SchlüsselArt.NullSchlüssel;
            }
        }

        /// <summary>
        /// Suche anhand eines festgestellten OP`s.
        /// </summary>
        private FiBuModul.Steuerschlüssel.Steuerschlüssel SteuerschlüsselSuche(OffenePosten aktOP)
        {
            // A new discount key is chosen only for an item with a non-zero SkontoAbzug whose own
            // booking carries the null tax key; every other case returns whatever is already
            // stored in aktOP.Skontosteuerschlüssel.
            FiBuModul.Steuerschlüssel.Steuerschlüssel returnStSchl = null;

            if (aktOP.SkontoAbzug != 0)
            {
                if (aktOP.AktBuchung.AktStSchl.Schlüsselart == WindowsControlLibrary.Belege.SchlüsselArt.NullSchlüssel)
                {
                    // Suppliers are checked before customers, so a booking with a Lieferant on one
                    // side and a Kunde on the other gets a purchase key. The partner ID comes from
                    // the debit account when that is the Lieferant, otherwise from the credit
                    // account.
                    if (KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Lieferant || KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Lieferant)
                    {
                        // A supplier whose address has Intrastat code "DE" gets the key configured
                        // as StSchlEinkaufID; any other code falls to
                        // Zahlung.SteuerschlüsselSuchen with Vorsteuer. The result is written back
                        // to aktOP, so it is also what the final fallback returns once these
                        // conditions no longer apply.
                        if ((new WaWi.Geschäftspartner.Lieferant((KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Lieferant ? KontoSoll.KundenID : KontoHaben.KundenID))).Anschrift.LändercodeIntrastat == "DE")
                        {
                            returnStSchl = new FiBuModul.Steuerschlüssel.Steuerschlüssel(user, fibuParameter.StSchlEinkaufID);
                            aktOP.Skontosteuerschlüssel = returnStSchl;
                            return returnStSchl;
                        }
                        else
                        {
                            returnStSchl = Zahlung.SteuerschlüsselSuchen(WindowsControlLibrary.Belege.SchlüsselArt.Vorsteuer, aktOP);
                            aktOP.Skontosteuerschlüssel = returnStSchl;
                            return returnStSchl;
                        }
                    }
                }
                // Reached only when no Lieferant account is involved; the same null-key test then
                // applies to the customer side.
                if (aktOP.AktBuchung.AktStSchl.Schlüsselart == WindowsControlLibrary.Belege.SchlüsselArt.NullSchlüssel)
                {
                    if (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Kunde || KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Kunde)
                    {
                        // Customer counterpart: "DE" takes StSchlVerkaufID, any other code a
                        // Mehrwertsteuer key from Zahlung.SteuerschlüsselSuchen, and here the
                        // credit account is preferred for the partner ID.
                        if ((new WaWi.Geschäftspartner.Kunde((KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Kunde ? KontoHaben.KundenID : KontoSoll.KundenID))).Anschrift.LändercodeIntrastat == "DE")
                        {
                            returnStSchl = new FiBuModul.Steuerschlüssel.Steuerschlüssel(user, fibuParameter.StSchlVerkaufID);
                            aktOP.Skontosteuerschlüssel = returnStSchl;
                            return returnStSchl;
                        }
                        else
                        {
                            returnStSchl = Zahlung.SteuerschlüsselSuchen(WindowsControlLibrary.Belege.SchlüsselArt.Mehrwertsteuer, aktOP);
                            aktOP.Skontosteuerschlüssel = returnStSchl;
                            return returnStSchl;
                        }
                    }
                }
            }

            // A zero SkontoAbzug, a booking with a non-null tax key, or an item without customer
            // or supplier accounts lands here.
            returnStSchl = aktOP.Skontosteuerschlüssel;
            return returnStSchl;
        }

        /// <summary>
        /// Collects, depth first, every booking that reverses BuchungID directly or through a chain
        /// of reversals, appending to Liste and returning that same list; the starting ID itself is
        /// not added. Example: if 20 reverses 10 and 30 reverses 20, a call with 10 adds 20,
        /// recurses to add 30, and returns [20, 30]. Direct reversals are visited highest ID first,
        /// each followed at once by its own reversals.
        /// </summary>
        private List<int> SucheStornobuchungen(int BuchungID, List<int> Liste)
        {
            var sqltext = "SELECT BuchungID \nFROM buchung \nWHERE StornierungsUrBuchungID =" + BuchungID.ToString() + " \nORDER BY BuchungID DESC";
            using (var reader = dbConn.getResultReaderEx(sqltext))
            {
                while (reader.Read())
                {

                    var r = reader.GetInt32("BuchungID");
                    Liste.Add(r);
                    // The recursive call runs while this reader is still open, and it returns the
                    // same list object, so the assignment leaves Liste pointing at it.
                    Liste = SucheStornobuchungen(r, Liste);
                }
            }

            return Liste;
        }
        /// <summary>
        /// Shortcut with two decimal places.
        /// </summary>
        public decimal WertAnzeigen(decimal Wert)
        {
            return WertAnzeigen(Wert, 2);
        }
        /// <summary>
        /// Outside foreign currency the value comes back unrounded. Otherwise it is multiplied by
        /// Kurs and rounded by FMath.Round to WährungsNKS places; example: 100 at Kurs 1.0856 with
        /// 2 places gives 108.56.
        /// </summary>
        public decimal WertAnzeigen(decimal Wert, int WährungsNKS)
        {
            if (!isFremdwährung)
            {
                return Wert;
            }
            else
            {
                return WindowsControlLibrary.Misc.FMath.Round(Wert * this.Kurs, WährungsNKS);
            }
        }
        /// <summary>
        /// Two-decimal shortcut for the inverse conversion.
        /// </summary>
        public decimal WertEingeben(decimal Wert)
        {
            return WertEingeben(Wert, 2);
        }
        /// <summary>
        /// Inverse of WertAnzeigen: divides by Kurs, so 108.56 at Kurs 1.0856 gives 100.00. A round
        /// trip can differ in the last place through rounding, and a Kurs of 0 in foreign currency
        /// throws DivideByZeroException.
        /// </summary>
        public decimal WertEingeben(decimal Wert, int WährungsNKS)
        {
            if (!isFremdwährung)
            {
                return Wert;
            }
            else
            {
                return WindowsControlLibrary.Misc.FMath.Round(Wert / this.Kurs, WährungsNKS);
            }
        }

        /// <summary>
        /// Undoes the payment tied to this booking. Each allocated open item is either deleted or
        /// has its remaining amount restored, linked documents lose their paid state, and the
        /// payment is then deleted when manual or marked unbooked otherwise. A booking of Datev
        /// origin is refused first while datevAktiv is set.
        /// </summary>
        private void ZahlungLöschen()
        {
            try
            {
                // Datev Verbuchung in der Bewegungsdatenbank Zahlungen aktiviert?
                if (datevAktiv && Herkunft == FiBuModul.Base.Herkunft.Datev)
                {
                    throw new ZephirIllegalOperationException(Sprachtools.Translate("Die DATEV-Schnittstelle war beim Buchen aktiv!"));
                }

                object tmp = null;

                // Without its own ZahlungID the payment is looked up by BuchungID; tmp stays null
                // when none exists, and the method then does nothing further.
                if (!ZahlungID.IsValidID())
                {
                    tmp = dbConn.getScalar("SELECT ZahlungID FROM zahlung WHERE BuchungID=" + this.BuchungID);
                }

                if (ZahlungID.IsValidID() || tmp != null)
                {
                    // The collective-payment check runs only for a payment found by lookup: if
                    // more than one booking is reached through offene_posten, opzahlungzuordnung
                    // and zahlungsposition, deletion is refused before anything changes.
                    if (!ZahlungID.IsValidID())
                    {
                        //keine Sammelzahlungen löschen!!!
                        var strsql = $"SELECT COUNT(DISTINCT b.buchungid) AS Anzahl " +
                          $"FROM buchung b " +
                          $"JOIN offene_posten op ON b.buchungid = op.buchungID " +
                          $"JOIN opzahlungzuordnung opz ON opz.opid =op.opid " +

                          $"JOIN zahlungsposition zp ON opz.zahlungspositionID = zp.zahlungspositionID " +
                          $"JOIN zahlung z ON zp.zahlungid = z.zahlungID " +

                          $"WHERE z.ZahlungID =" + tmp;
                        if (int.Parse(dbConn.gettext(strsql)) > 1)
                        {
                            throw new ZephirIllegalOperationException(Sprachtools.Translate("Sammelzahlungen können nicht gelöscht werden."));
                        }
                    }
                    // The booking's own ZahlungID wins over the looked-up one.
                    aktZahlung = new Zahlung(user, ZahlungID.IsValidID() ? ZahlungID : Convert.ToInt32(tmp));

                    foreach (Zahlungsposition ztp in aktZahlung.Zahlungsposition)
                    {
                        foreach (OPZahlungZuordnung opz in ztp.OPZahlungZuordnung)
                        {
                            OffenePosten op = new OffenePosten(user, opz.OPID);

                            // An item is deleted outright only when it is open, the payment is
                            // manual, this is its sole allocation and its remaining amount still
                            // equals UmsatzHaben minus UmsatzSoll, for example Haben 119, Soll 0,
                            // Restbetrag 119. Any other item is reopened and its amount restored
                            // instead.
                            if (op.OPStatus == FiBuModul.Base.OPStatus.offen && aktZahlung.Herkunft == FiBuModul.Base.Herkunft.Manuell && op.Anzahl_ZahlungsZuordnungen == 1 && (op.UmsatzHaben - op.UmsatzSoll) == op.Restbetrag)
                            {
                                opz.Delete();
                                op.OPLöschen(this);
                                // A non-zero urBelegID links a document whose paid state must be
                                // reset as well.
                                if (op.AktBuchung.urBelegID != 0)
                                {
                                    WaWi.Belege.Interfaces.IBeleg tmpBeleg = new WaWi.Belege.Base.Beleg_aus_DB(op.AktBuchung.urBelegID, true, 0);
                                    try
                                    {
                                        tmpBeleg.QueryEditmode();
                                        tmpBeleg.Bezahlt = false;
                                        tmpBeleg.LetzteZahlung = null;
                                        // In this branch the item is already deleted when
                                        // BereitsBezahlt(op) is taken for the document.
                                        tmpBeleg.BereitsBezahlt = this.BereitsBezahlt(op);
                                        // A proforma document with nothing left paid is also set
                                        // back to unbooked.
                                        if (tmpBeleg.BereitsBezahlt == 0 && WindowsControlLibrary.Belege.BelegTypen.IstProformarechnung(tmpBeleg.BelegTyp))
                                        {
                                            tmpBeleg.Verbucht = false;
                                        }

                                        tmpBeleg.Save();
                                    }
                                    catch (ApplicationException ex)
                                    {
                                        throw ex;
                                    }
                                    finally
                                    {
                                        // The finally block leaves edit mode even when saving
                                        // throws.
                                        tmpBeleg.LeaveEditmode();
                                    }
                                }
                            }
                            else
                            {
                                // The item is put into edit mode and reopened before its amounts
                                // change, and it is saved once at the end of this branch.
                                op.QueryEditmode();
                                op.OPStatus = FiBuModul.Base.OPStatus.offen;

                                if (this.aktZahlung.Herkunft == FiBuModul.Base.Herkunft.Manuell)
                                {
                                    // For manual payments the paid amount plus its discount goes
                                    // back onto Restbetrag; example: a payment of 100 with a
                                    // discount of 3 restores 103.
                                    decimal tmpBetrag = opz.ZahlungsBetrag + opz.SkontoAbzug;
                                    // Wir müssen daher das Ziel des OP`s wiederherstellen... Soll/Haben spielt hier auch keine Rolle, da wir eigentlich nur einen Wert zurück addieren müssen

                                    // Es können auch einzelne Zahlungen aus einer Sammelzahlung sein (Nicht den ganzen alten OP wieder herstellen)
                                    if (this.aktZahlung.Zahlungsposition.Count > 1)
                                    {
                                        // In a payment with several positions the sign follows the
                                        // item's own net direction: items with more Haben than
                                        // Soll get the amount added, others subtracted.
                                        if ((op.UmsatzHaben - op.UmsatzSoll) > 0)
                                        {
                                            op.Restbetrag += tmpBetrag;
                                        }
                                        else
                                        {
                                            op.Restbetrag -= tmpBetrag;
                                        }
                                    }
                                    else
                                        if (this.kontoArtHaben == FiBuModul.Base.KontoArt.Sachkonto)
                                    {
                                        // For a single-position payment the sign follows this
                                        // booking's credit account kind: a Sachkonto credit adds,
                                        // any other kind subtracts.
                                        op.Restbetrag += tmpBetrag;
                                    }
                                    else
                                    {
                                        op.Restbetrag -= tmpBetrag;
                                    }

                                }
                                else
                                {
                                    // Non-manual payments take the allocation amount for a Datev
                                    // booking and the item's whole ZahlungsBetrag otherwise.
                                    decimal tmpBetrag = this.Herkunft == FiBuModul.Base.Herkunft.Datev ? opz.ZahlungsBetrag : op.ZahlungsBetrag;

                                    if (Herkunft != FiBuModul.Base.Herkunft.Datev || op.Geschäftspartner.Typ == FiBuModul.Base.GeschäftspartnerTyp.Lieferant)
                                    {
                                        // The discount is added in the direction of the amount's
                                        // sign: -50 with a discount of 2 adds -52, and 50 adds 52.
                                        op.Restbetrag += ((tmpBetrag > 0) ? (tmpBetrag + op.SkontoAbzug) : (tmpBetrag - op.SkontoAbzug));
                                    }
                                    else
                                    {
                                        // For Datev customer items a transfer restores like the
                                        // other cases, while any other payment method adds the
                                        // negated amount, so 50 with a discount of 2 subtracts 52.
                                        if (op.ZahlungsArt == FiBuModul.Base.ZahlungsArt.Überweisung)
                                        {
                                            // OP-Restwert muss wieder aufaddiert werden
                                            op.Restbetrag += ((tmpBetrag > 0) ? (tmpBetrag + op.SkontoAbzug) : (tmpBetrag - op.SkontoAbzug));
                                        }
                                        else
                                        {
                                            // OP-Restwert muss wieder aufaddiert werden
                                            op.Restbetrag += ((tmpBetrag > 0) ? (-1) * (tmpBetrag + op.SkontoAbzug) : (-1) * (tmpBetrag - op.SkontoAbzug));
                                        }
                                    }
                                }
                                // Outside Datev the payment fields are rebuilt from the restored
                                // remainder; example: UmsatzSoll 0, UmsatzHaben 119 and Restbetrag
                                // 119 give ZahlungsBetrag 0, and the discount is cleared.
                                if (Herkunft != FiBuModul.Base.Herkunft.Datev)
                                {
                                    op.ZahlungsBetrag = op.UmsatzSoll + op.UmsatzHaben - op.Restbetrag;
                                    op.SkontoAbzug = 0;
                                }

                                op.Save();
                                op.LeaveEditmode();

                                // #48276 Wenn auch ein Beleg verknüpft ist, dann müssen wir hier auch den Zahlungszustand der WaWi zurücksetzen.
                                if (op.AktBuchung.urBelegID != 0)
                                {
                                    WaWi.Belege.Base.Beleg_aus_DB tmpBeleg = new WaWi.Belege.Base.Beleg_aus_DB(op.AktBuchung.urBelegID, true, 0);
                                    try
                                    {
                                        tmpBeleg.QueryEditmode(true, new WindowsControlLibrary.Base.Helper.Token());
                                        tmpBeleg.Bezahlt = false;
                                        tmpBeleg.LetzteZahlung = null;
                                        // The allocation is not deleted in this branch, so its
                                        // absolute amount is subtracted from what
                                        // BereitsBezahlt(op) returns; QuickSave then writes only
                                        // the payment status.
                                        tmpBeleg.BereitsBezahlt = this.BereitsBezahlt(op) - Math.Abs(opz.ZahlungsBetrag);
                                        if (tmpBeleg.BereitsBezahlt == 0 && WindowsControlLibrary.Belege.BelegTypen.IstProformarechnung(tmpBeleg.BelegTyp))
                                        {
                                            tmpBeleg.Verbucht = false;
                                        }

                                        tmpBeleg.QuickSave(WaWi.Belege.Base.QuickSaveEnumBeleg.Zahlungsstatus);
                                    }
                                    catch (ApplicationException ex)
                                    {
                                        throw ex;
                                    }
                                    finally
                                    {
                                        tmpBeleg.LeaveEditmode();
                                    }
                                }
                            }
                        }
                    }


                    // Manual payments are removed; payments of any other origin are kept but saved
                    // with Verbucht false.
                    if (aktZahlung.Herkunft == FiBuModul.Base.Herkunft.Manuell)
                    {
                        this.aktZahlung.Delete();
                    }
                    else
                    {
                        aktZahlung.QueryEditmode();
                        aktZahlung.Verbucht = false;
                        this.aktZahlung.Save();
                        aktZahlung.LeaveEditmode();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #region Demo

        /// <summary>
        /// Returns true after a warning once, under the demo licence flag, the buchung table holds
        /// 1000 or more rows in total; true signals that the limit is reached, and without the flag
        /// the result is always false.
        /// </summary>
        public static bool CheckDemoConstraints()
        {
            if (CallaTia.Lizenzen.IsFenvitoDemoDongle)
            {
                int maxCount = 1000;
                string panelText = "Buchnungen";
                var tmpListeBuch = DbConnection.Current.getScalar("SELECT COUNT(*) FROM buchung");
                System.Diagnostics.Trace.WriteLine(tmpListeBuch, "Neue Buchnung");

                if (Convert.ToInt32(tmpListeBuch) >= maxCount)
                {
                    Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Sie können in der Demo-Version nur {0} {1} verwalten.", maxCount, panelText), Sprachtools.Translate("FENVITO Avenue Demo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return true;
                }
            }
            return false;
        }

        #endregion


        /// <summary>
        /// Marks bookings as printed in one database update, setting bGedruckt to true on the
        /// buchung table with eStapelKennzeichen=1 as the condition argument.
        /// </summary>
        public static void DruckStatusSetzen()
        {
            try
            {
                DbConnection.Current.UpdateValues("buchung", "eStapelKennzeichen=1", new Parameter[] { new Parameter("bGedruckt", true) });
            }
            catch (ApplicationException ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Abfrage nach dem Vorhandenseins einer Kursdifferenz.
        /// </summary>
        public static bool KursdifferenzNichtVorhanden(OffenePosten OP, int WährungID)
        {
            // Any one condition suffices: the tenant's own currency, equal Kurs and Zahlungskurs
            // on the item, or a KursGuV of 0. Example: a foreign currency with Kurs 1.10,
            // Zahlungskurs 1.12 and KursGuV 5 gives false.
            if (WährungID == WindowsControlLibrary.Mandanten.Mandant.Current.WährungID || OP.Kurs == OP.Zahlungskurs || OP.KursGuV == 0)
                return true;
            else return false;
        }

        public static StringBuilder MeldungBuchungAusgeben(Standardbuchung SB, StringBuilder Meldung)
        {
            // Appends one translated line to the given builder and returns that same builder, so
            // calls can be chained; SB needs both accounts and AktSitzung set, and the amount is
            // formatted with two decimals.
            Meldung.AppendLine(Sprachtools.Translate("Buchungssatz {0} Sollkonto {1} {2}, Habenkonto {3} {4} mit dem Betrag {5}  in Sitzung {6} {7}.", SB.Nummer,
               SB.KontoSoll.KontoNr, SB.KontoSoll.Bezeichnung, SB.KontoHaben.KontoNr, SB.KontoHaben.Bezeichnung, SB.Betrag.ToString("n2"), SB.AktSitzung.Nummer, SB.AktSitzung.Bezeichnung));
            return Meldung;

        }

        /// <summary>
        /// Meldung der Folgebuchung...
        /// </summary>
        public static void MeldungFolgebuchungAusgeben(string Art, string KontoSollNr, string KontoSollBez, string KontoHabenNr,
           string KontoHabenBez, decimal Betrag, string SitzungBezeichnung, bool Löschung = false)
        {
            // Both status words are translated up front; Löschung picks which one goes into the
            // sentence, defaulting to the created wording, and Art is appended to the translated
            // dialog title.
            string Erstellt = Sprachtools.Translate("erstellt");
            string Gelöscht = Sprachtools.Translate("gelöscht");
            Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Der extra Buchungssatz vom Sollkonto {0} {1} zum Habenkonto {2} {3} mit dem Betrag {4}  wurde {5} in Sitzung {6}.", KontoSollNr, KontoSollBez, KontoHabenNr, KontoHabenBez, Betrag.ToString("n2"), Löschung ? Gelöscht : Erstellt, SitzungBezeichnung), Sprachtools.Translate("Extra Buchung: ") + Art, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
