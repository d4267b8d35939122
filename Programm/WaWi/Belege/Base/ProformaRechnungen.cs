/*
 * Plain data holder for one pro forma invoice: number, type, date kept as text, amount paid and
 * invoice amount, with no behavior.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using Tools;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Belege;

namespace WaWi.Belege.Base;

public class ProformaRechnungen
{
    public string BelegNummer { get; set; }

    public BelegTyp BelegTyp { get; set; }

    public string BelegDatum { get; set; }

    public decimal BezahlterBetrag { get; set; }

    public decimal ProformaRechnungBetrag { get; set; }
}
