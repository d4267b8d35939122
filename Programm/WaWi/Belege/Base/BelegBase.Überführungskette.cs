/*
 * Works out which intermediate document types a conversion from a source document to a target type
 * passes through, by searching a fixed table of document chains. It also holds helpers used during
 * document checks: a builder for the SQL condition of the completeness check, a tolerance
 * comparison of old and new amounts, and the fallback to the configured payment type. The chain
 * search reads the source document only through two BelegBase checks, which decide whether picking
 * slips and put-away or production steps are kept or dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul;
using FiBuModul.Base;
using Tools;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Belege.Interfaces;
using WaWi.Belege.WaWiEinrichtung;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;

namespace WaWi.Belege.Base;

public abstract partial class BelegBase : BelegExt, IBeleg, IDatensatzExt, IDatensatz, IDatabaseRow, ILockableDatensatz2, ILockableDatensatz, ILagerbewegung, IDisposable
{
    private static int counter;
    private static readonly object locker = new object();

    /// <summary>
    /// Each row is one ordered chain. Überführungskette uses only the first row in which the source
    /// type appears before the last occurrence of the target type. The final row allows converting
    /// an Ausgangsrechnung into another Ausgangsrechnung: IndexOf gives 0 and LastIndexOf gives 1.
    /// </summary>
    private static readonly BelegTyp[][] überführungsArten = new BelegTyp[][]
    {
        new BelegTyp[] { BelegTyp.Bestellung, BelegTyp.Wareneingang, BelegTyp.Einlagerung, BelegTyp.Eingangsrechnung },
        new BelegTyp[] { BelegTyp.EinkaufsrechnungRetourenlieferschein, BelegTyp.Retourenrüstschein, BelegTyp.Lieferantenretoure, BelegTyp.GutschriftEK },
        new BelegTyp[] { BelegTyp.Bestellung, BelegTyp.Wareneingang, BelegTyp.Einlagerung, BelegTyp.Retourenrüstschein, BelegTyp.Lieferantenretoure, BelegTyp.GutschriftEK },
        new BelegTyp[] { BelegTyp.Bestellung, BelegTyp.Beistellrüstschein, BelegTyp.Beistelllieferschein },
        new BelegTyp[] { BelegTyp.Bestellung, BelegTyp.Einkaufsanzahlungsrechnung },
        new BelegTyp[] { BelegTyp.VorlageBelegEK, BelegTyp.Einkaufsanzahlungsrechnung },
        new BelegTyp[] { BelegTyp.Auftrag, BelegTyp.Rüstschein, BelegTyp.Lieferschein, BelegTyp.Ausgangsrechnung },
        new BelegTyp[] { BelegTyp.Auftrag, BelegTyp.Produktionsauftrag, BelegTyp.Produktion, BelegTyp.Rüstschein, BelegTyp.Lieferschein, BelegTyp.Ausgangsrechnung },
        new BelegTyp[] { BelegTyp.Retourenauftrag, BelegTyp.Rüstschein, BelegTyp.Lieferschein },
        new BelegTyp[] { BelegTyp.Lieferschein, BelegTyp.VerkaufsrechnungRetourenlieferschein, BelegTyp.Retourenauftrag, BelegTyp.RetourenEinlagerungsschein, BelegTyp.GutschriftVK },
        new BelegTyp[] { BelegTyp.Retourenauftrag, BelegTyp.RetourenEinlagerungsschein, BelegTyp.Rüstschein, BelegTyp.Lieferschein },
        new BelegTyp[] { BelegTyp.Auftrag, BelegTyp.Anzahlungsrechnung },
        new BelegTyp[] { BelegTyp.VorlageBelegVK, BelegTyp.Anzahlungsrechnung },
        new BelegTyp[] { BelegTyp.Ausgangsrechnung, BelegTyp.Ausgangsrechnung }
    };

    /// <summary>
    /// Builds the WHERE fragment that selects positions which still block completion, and returns
    /// it unchanged to the caller. The prefixes use the alias bap, so the caller's query must
    /// define it. Only the Lager and AbrufMengeUngleich fragments are used.
    /// </summary>
    private static string teilabfrageKomplettprüfung(BelegTyp BelegTyp, bool Einlagerung, string abfrageLagerbeleg, string abfrageAbrufMengeUngleich, string abfrageAbrufMengeGleich)
    {
        string bedingung = "";
        // Wareneingang gets the supplier-supplied-part exclusion only when there is no put-away
        // step, and Einlagerung gets it only when there is one. Each other combination of these
        // two falls through to the plain fallback.
        if (BelegTyp == BelegTyp.Wareneingang && !Einlagerung)
        {
            bedingung = "bap.ePositionsTyp<>" + ((int)PositionsTyp.Lieferantenbeistellung).ToString() + " AND " + abfrageAbrufMengeUngleich + " AND " + abfrageLagerbeleg;
        }
        else if (BelegTyp == BelegTyp.Einlagerung && Einlagerung)
        {
            bedingung = "bap.ePositionsTyp<>" + ((int)PositionsTyp.Lieferantenbeistellung).ToString() + " AND " + abfrageAbrufMengeUngleich + " AND " + abfrageLagerbeleg;
        }
        else if (BelegTyp == BelegTyp.Lieferschein)
        {
            bedingung = "bap.ePositionsTyp<>" + ((int)PositionsTyp.Kundenbeistellung).ToString() + " AND " + abfrageAbrufMengeUngleich + " AND " + abfrageLagerbeleg;
        }
        else if (BelegTyp == BelegTyp.Produktion)
        {
            // For production, only customer-supplied positions count. They count either by the
            // usual two conditions or, when they are property positions with bit 2 of
            // LagerbelegeErzeugen set, by the quantity condition alone.
            bedingung = "bap.ePositionsTyp=" + ((int)PositionsTyp.Kundenbeistellung).ToString() + " AND ((" + abfrageAbrufMengeUngleich + " AND " + abfrageLagerbeleg + ") OR (bap.bBeistellEigentum = 1 AND bap.LagerbelegeErzeugen&" + 2.ToString() + " <> 0 AND " + abfrageAbrufMengeUngleich + "))";
        }
        else if (BelegTyp == BelegTyp.Produktionsauftrag)
        {
            bedingung = "bap.ePositionsTyp=" + ((int)PositionsTyp.Kundenbeistellung).ToString() + " AND ((" + abfrageAbrufMengeUngleich + " AND " + abfrageLagerbeleg + ") OR (bap.bBeistellEigentum = 1 AND bap.LagerbelegeErzeugen&" + 2.ToString() + " <> 0 AND " + abfrageAbrufMengeUngleich + "))";
        }
        else
        {
            // Fallback for every other type: the same two conditions, without any position-type
            // filter.
            bedingung = abfrageLagerbeleg + " AND " + abfrageAbrufMengeUngleich;
        }

        return bedingung;
    }

    public static BelegTyp[] Überführungskette(IBeleg QuellBeleg, BelegTyp ZielBelegTyp)
    {
        _ = WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung();
        bool einlagerungsscheinErzeugen = BelegBase.Prüfe_ob_EinlagerungsscheinErzeugen(QuellBeleg);
        bool rüstscheinErzeugen = BelegBase.Prüfe_ob_RüstscheinErzeugen(QuellBeleg);
        List<BelegTyp> list = new List<BelegTyp>();
        BelegTyp belegTyp = QuellBeleg.BelegTyp;
        // The table lists return deliveries only under their invoice-related types, so the two
        // plain return types are mapped to those before the search.
        switch (belegTyp)
        {
            case BelegTyp.Lieferscheinretoure:
                belegTyp = BelegTyp.EinkaufsrechnungRetourenlieferschein;
                break;
            case BelegTyp.Retourenlieferschein:
                belegTyp = BelegTyp.VerkaufsrechnungRetourenlieferschein;
                break;
        }

        foreach (BelegTyp[] kette in überführungsArten)
        {
            int quellIndex = Array.IndexOf(kette, belegTyp);
            // LastIndexOf is used for the target so that a row with a repeated type, such as the
            // Ausgangsrechnung pair, still gives a source index that is lower than the target
            // index.
            int zielIndex = Array.LastIndexOf(kette, ZielBelegTyp);
            if (quellIndex <= -1 || zielIndex <= -1 || quellIndex >= zielIndex)
            {
                continue;
            }

            // With put-away slips enabled, a Retourenauftrag going to Rüstschein or Lieferschein
            // may only use the four-element row, so the route passes through
            // RetourenEinlagerungsschein. Example with both flags on and target Lieferschein:
            // [RetourenEinlagerungsschein, Rüstschein, Lieferschein].
            if (belegTyp == BelegTyp.Retourenauftrag && (ZielBelegTyp == BelegTyp.Lieferschein || ZielBelegTyp == BelegTyp.Rüstschein) && einlagerungsscheinErzeugen && kette.Length != 4)
            {
                continue;
            }

            // Collects every step after the source up to and including the target. Example:
            // Bestellung to Eingangsrechnung gives [Wareneingang, Einlagerung, Eingangsrechnung],
            // or [Wareneingang, Eingangsrechnung] without put-away slips.
            for (int j = quellIndex + 1; j <= zielIndex; j++)
            {
                BelegTyp schrittTyp = kette[j];

                switch (schrittTyp)
                {
                    case BelegTyp.Rüstschein:
                    case BelegTyp.Retourenrüstschein:
                    case BelegTyp.Beistellrüstschein:
                        {
                            if (!rüstscheinErzeugen)
                            {
                                // This continue sits inside the switch but applies to the for
                                // loop, so the picking-slip step is dropped. The break below only
                                // leaves the switch.
                                continue;
                            }

                            break;
                        }
                }
                // Without put-away slips, put-away and production steps are skipped as well.
                if (!einlagerungsscheinErzeugen && (schrittTyp == BelegTyp.Einlagerung || schrittTyp == BelegTyp.RetourenEinlagerungsschein || schrittTyp == BelegTyp.Produktion))
                {
                    continue;
                }

                list.Add(schrittTyp);
            }

            // Stops after the first matching row, even if the filters left that row empty.
            break;
        }

        // If no row matched, or every step was filtered out, the result is a direct conversion to
        // the target alone.
        if (list.Count == 0)
        {
            list.Add(ZielBelegTyp);
        }

        return list.ToArray();
    }

    /// <summary>
    /// Returns Fehlerfrei for equal values. It returns Typ when the signs differ; because
    /// Math.Sign(0) is 0, Alt=0 with Neu=5 counts as differing. It also returns Typ when |Neu| lies
    /// outside the band from |Alt|/(1+tolerance) to |Alt|*(1+tolerance). Any remaining difference
    /// is treated as a rounding error.
    /// </summary>
    public static KonsistenzFehlerTyp WertÜberprüfen(decimal Neu, decimal Alt, KonsistenzFehlerTyp Typ = KonsistenzFehlerTyp.Anderes)
    {
        if (Neu == Alt)
        {
            return KonsistenzFehlerTyp.Fehlerfrei;
        }

        if (Math.Sign(Neu) != Math.Sign(Alt))
        {
            return Typ;
        }

        if (Math.Abs(Neu) > Math.Abs(Alt) * (1m + konsistenzprüfungstoleranz))
        {
            return Typ;
        }

        if (Math.Abs(Neu) < Math.Abs(Alt) / (1m + konsistenzprüfungstoleranz))
        {
            return Typ;
        }

        return KonsistenzFehlerTyp.Rundungsfehler;
    }

    /// <summary>
    /// Only ZahlungsArt.Kein is replaced, using the purchase or sales default from Einrichtung.
    /// Einrichtung must be non-null in that case.
    /// </summary>
    public static ZahlungsArt ZahlungsartAusgeben(ZahlungsArt Zahlungsart, WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung Einrichtung, bool Einkauf)
    {
        ZahlungsArt result = Zahlungsart;
        if (result == ZahlungsArt.Kein)
        {
            if (Einkauf)
            {
                result = Einrichtung.EKZahlungsart;
            }
            else
            {
                result = Einrichtung.VKZahlungsart;
            }
        }

        return result;
    }
}
