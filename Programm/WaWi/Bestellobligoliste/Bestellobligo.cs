/*
 * Computes the still-open value of one purchase order, split into a part not yet called off and a
 * part received but not yet invoiced, and sets payment due dates for the received part. FillBeleg
 * reads the order header from the caller's reader, finds the earliest goods receipt, sums
 * per-position remainders from GetRest converted by the exchange rate, and then calls CheckDate.
 * Payment terms arrive as a list of rows that the constructor searches by ID, with ID 0 as the
 * fallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;

namespace WaWi.Bestellobligoliste
{
    public class Bestellobligo
    {
        public int ZahlungsbedingungenID;
        public int SkontoTage;
        public decimal SkontoSatz;
        public int SkontoTage2;
        public decimal SkontoSatz2;
        public int NettoTage;
        public Boolean Folgebelege;
        public Boolean Warenrest;
        public Boolean Rechnungsrest;

        /// <summary>
        /// Takes the first row whose column 0 equals ZBedID as text: net days from column 1,
        /// discount days from column 2 and discount percent from column 4. These are unboxing
        /// casts, so those columns must hold int, int and decimal. With no matching row all three
        /// fields stay zero.
        /// </summary>
        public Bestellobligo(IList zahlbedingungen, int ZBedID)
        {
            foreach (IList zbed in zahlbedingungen)
            {
                if (zbed[0].ToString() == ZBedID.ToString())
                {
                    this.NettoTage = (int) zbed[1];
                    this.SkontoTage = (int) zbed[2];
                    this.SkontoSatz = (decimal) zbed[4];
                    return;
                }
            }
        }

        /// <summary>
        /// The row with ID 0 serves as the fallback when a document has no payment terms of its
        /// own.
        /// </summary>
        public static Bestellobligo GetStandardZBedingung(IList zahlbedingungen)
        {
            return new Bestellobligo(zahlbedingungen, 0);
        }

        /// <summary>
        /// Sets ZZo to EwLT plus the net days. Only when the discount days are non-zero does it set
        /// ZZm to EwLT plus the discount days and Skontosatz to the factor left after discount,
        /// e.g. 2 percent gives 0.98. Uses the reader's ZahlungsBedID if present, else the ID 0
        /// row; beleg is changed in place and returned.
        /// </summary>
        public static BestellobligoBeleg CheckDate(BestellobligoBeleg beleg, IList zahlungsbed, IDataReaderEx rd)
        {
            if (rd.IsDBNull("ZahlungsBedID") == false)
            {
                var zbed = new Bestellobligo(zahlungsbed, rd.GetInt32("ZahlungsBedID"));
                beleg.ZZo = beleg.EwLT.AddDays(zbed.NettoTage);
                if (zbed.SkontoTage != 0)
                {
                    beleg.ZZm = beleg.EwLT.AddDays(zbed.SkontoTage);
                    beleg.Skontosatz = 1 - zbed.SkontoSatz * .01m;
                }
            }
            else
            {
                beleg.ZZo = beleg.EwLT.AddDays(GetStandardZBedingung(zahlungsbed).NettoTage);
                if (GetStandardZBedingung(zahlungsbed).SkontoTage != 0)
                {
                    beleg.ZZm = beleg.EwLT.AddDays(GetStandardZBedingung(zahlungsbed).SkontoTage);
                    beleg.Skontosatz = 1 - GetStandardZBedingung(zahlungsbed).SkontoSatz * .01m;
                }
            }

            return beleg;
        }

        private static List<RestListe> GetRest(int BelegID)
        {
            List<RestListe> liste = new List<RestListe>(10);
            using (IDataReaderEx rd =
                DbConnection.Current.getResultReaderEx(
                    "SELECT p.BestellungID,p.fpMenge,p.fpAbgerufeneMenge,p.fpEinzelpreis,p.fpRabatt,p.fpRabatt,p.fpInRechnung,ekf.fpekmenge FROM bestellungartikelpositionen p LEFT JOIN einkauffaktor ekf ON ekf.ekfaktorid=p.ekfaktorid WHERE p.BestellungID=" +
                    BelegID.ToString()))
                while (rd.Read())
                {
                    decimal rest = -1;
                    decimal rechnungsrest = -1;

                    // A purchase factor of zero or less counts as 1, so the price division below
                    // cannot divide by zero.
                    var ekmenge = rd.GetNullsafeDecimal("fpekmenge");
                    if (ekmenge <= 0)
                        ekmenge = 1;

                    // Example: 10 percent discount gives 0.9, so a price of 50 with factor 5 gives
                    // 50 * 0.9 / 5 = 9 per unit. Menge 10, called off 6 and invoiced 2 give rest 4
                    // and rechnungsrest 8; positions where neither is positive are skipped.
                    var rabatt = 1 - rd.GetNullsafeDecimal("fpRabatt") * .01m;
                    rest = rd.GetInt32("fpMenge") - rd.GetInt32("fpAbgerufeneMenge");
                    rechnungsrest = rd.GetInt32("fpMenge") - rd.GetInt32("fpInRechnung");

                    if (rest > 0 || rechnungsrest > 0)
                        liste.Add(
                            new RestListe(
                                rd.GetDecimal("fpEinzelpreis") * rabatt / ekmenge, rest, rechnungsrest));
                }

            return liste;
        }

        /// <summary>
        /// Returns zero, one or two rows. With no goods receipt, the whole order is one 'bestellt'
        /// row. Otherwise there is a 'bestellt' row for the quantity still to call off and a
        /// 'geliefert' row for the called-off but uninvoiced quantity, each only if that quantity
        /// is positive.
        /// </summary>
        public static List<BestellobligoBeleg> FillBeleg(BestellobligoBeleg beleg, IDataReaderEx rd, IList zahlungsbed)
        {
            decimal offen;
            offen = 0;
            decimal offen2;
            offen2 = 0;
            // A rate of zero or less means no conversion.
            var Kurs = rd.GetDecimal("fpkurs");
            if (Kurs <= 0)
                Kurs = 1;

            var list = new List<BestellobligoBeleg>();

            beleg.BelegNr = rd.GetInt64("belegNummer");
            beleg.Lieferant = rd.GetString("aFirm1");
            beleg.LieferantNr = rd.GetInt32("nummer");
            beleg.BelegID = rd.GetInt32("BelegID");

            BestellobligoBeleg lieferBeleg = null;

            // ORDER BY date with LIMIT 1 returns at most the earliest receipt, so the loop body
            // runs at most once.
            using (var rd1 =
                DbConnection.Current.getResultReaderEx(
                    "SELECT dateErstellung, BelegNummer FROM einkaufBeleg b JOIN EinkaufArtikelpositionen e on e.BelegID=b.BelegID JOIN BestellungArtikelPositionen p on e.BestellungArtikelPositionenID=p.BestellungArtikelPositionenID AND p.bestellungID=" +
                    rd.GetInt32("BelegID").ToString() + " AND Belegtyp=" +
                    ((int) WindowsControlLibrary.Belege.BelegTyp.Wareneingang).ToString() + " ORDER BY dateErstellung ASC LIMIT 1"))
            {
                while (rd1.Read()) // Die Bestellung hat einen Wareneingang bekommen
                {
                    lieferBeleg = new BestellobligoBeleg(beleg);
                    lieferBeleg.WEDatum =
                        (ZephirDate) Convert.ToDateTime(rd1.GetDateTime("dateErstellung"));
                    lieferBeleg.WEBelegNummer = rd1.GetString("BelegNummer");
                }
            }

            //Die Bestellung ist nicht geliefert worden
            if (lieferBeleg == null)
            {
                beleg.BelegTyp = Sprachtools.Translate("bestellt");
                // The stored order totals are used; tax is recomputed as net times rate instead of
                // being read from fpSteuerBetrag.
                beleg.Netto = rd.GetDecimal("fpGesamtwert") / Kurs;
                beleg.Brutto = (rd.GetDecimal("fpGesamtwert") + rd.GetDecimal("fpSteuerBetrag")) / Kurs;
                beleg.Steuer = beleg.Netto * (rd.GetDecimal("fpSteuersatz") * .01m);
                list.Add(beleg);
            }
            else //Bestellung wurde Geliefert
            {
                var bestellung = new BestellobligoBeleg(beleg);
                // A value of 1 means net prices: net remainders are summed, then tax and gross
                // follow, e.g. net 100 at 19 percent gives 19 tax and 119 gross.
                if (rd.GetInt16("ebruttonetto") == 1)
                {
                    foreach (var r in GetRest(rd.GetInt32("BelegID")))
                    {
                        bestellung.Netto += r.PreisProInBW * r.Restmenge / Kurs;
                        // Rechnungsrest minus Restmenge equals called-off minus invoiced quantity,
                        // e.g. 8 - 4 = 4 in the GetRest example.
                        lieferBeleg.Netto += r.PreisProInBW * (r.Rechnungsrest - r.Restmenge) / Kurs;
                        offen += r.Rechnungsrest - r.Restmenge;
                        offen2 += r.Restmenge;
                    }

                    bestellung.Steuer = bestellung.Netto * rd.GetDecimal("fpSteuersatz") * .01m;
                    bestellung.Brutto = bestellung.Netto + bestellung.Steuer;
                    lieferBeleg.Steuer = lieferBeleg.Netto * rd.GetDecimal("fpSteuersatz") * .01m;
                    lieferBeleg.Brutto = lieferBeleg.Netto + lieferBeleg.Steuer;
                }
                else // Brutto
                {
                    foreach (var r in GetRest(rd.GetInt32("BelegID")))
                    {
                        bestellung.Brutto += r.PreisProInBW * r.Restmenge / Kurs;
                        lieferBeleg.Brutto += r.PreisProInBW * (r.Rechnungsrest - r.Restmenge) / Kurs;
                        offen += r.Rechnungsrest - r.Restmenge;
                        offen2 += r.Restmenge;
                    }

                    // Gross prices: 119 at 19 percent gives 119 / 1.19 = 100 net and 19 tax. The
                    // zero check only triggers at -100 percent.
                    var steuer = 1 + rd.GetDecimal("fpSteuersatz") * .01m;
                    if (steuer == 0)
                        steuer = 1;
                    bestellung.Netto = bestellung.Brutto / steuer;
                    bestellung.Steuer = bestellung.Brutto - bestellung.Netto;
                    lieferBeleg.Netto = lieferBeleg.Brutto / steuer;
                    lieferBeleg.Steuer = lieferBeleg.Brutto - lieferBeleg.Netto;
                }

                // Only the delivered row gets due dates here.
                lieferBeleg = CheckDate(lieferBeleg, zahlungsbed, rd);

                bestellung.BelegTyp = Sprachtools.Translate("bestellt");
                lieferBeleg.BelegTyp = Sprachtools.Translate("geliefert");

                // offen2 and offen decide inclusion, so an order whose positions are all fully
                // called off and invoiced returns an empty list.
                if (offen2 > 0)
                    list.Add(bestellung);

                if (offen > 0)
                    list.Add(lieferBeleg);
            }

            return list;
        }

        #region Nested type: RestListe

        /// <summary>
        /// Per-position result of GetRest: the discounted price per purchase unit and both
        /// remaining quantities.
        /// </summary>
        private class RestListe
        {
            public decimal PreisProInBW;
            public decimal Restmenge;
            public decimal Rechnungsrest;

            public RestListe(decimal preisProInBW, decimal restmenge, decimal rechnungsrest)
            {
                PreisProInBW = preisProInBW;
                Restmenge = restmenge;
                Rechnungsrest = rechnungsrest;
            }
        }

        #endregion
    }
}
