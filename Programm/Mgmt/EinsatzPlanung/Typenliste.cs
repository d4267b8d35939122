/*
 * Defines three enumeration-like classes on top of EnumWrapper. Each class has a private
 * constructor, so its only instances are the static readonly fields declared in it, each with an
 * integer value and a label run through Sprachtools.Translate. Translate runs once per label, when
 * the class's static fields are initialized. Erfassungsquelle also links some sources to a
 * ZeitRecordTyp, and VonEingabequelle maps such a record type back to its source.
 */
using System;
using System.Linq;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Mgmt.EinsatzPlanung
{
    /// <summary>
    /// Einzelner Wert einer Ereignisquelle
    /// </summary>
    public class Erfassungsquelle : EnumWrapper
    {
        /// <summary>
        /// Without an access modifier this constructor is private, so no instances exist beyond the
        /// fields below. The record type is null for Manuell, Automatisch and Unbekannt, because
        /// they have no record type.
        /// </summary>
        Erfassungsquelle(int val, string bez, Daten.Basis.RALVENOR.ZeitRecordTyp? ZeitRecordTyp) : base(val, bez)
        {
            // VonEingabequelle compares this value with a non-nullable ZeitRecordTyp. A null here
            // never matches, so Manuell and Automatisch are never returned from it, and Unbekannt
            // is returned only as the fallback when no source matches.
            this.ZeitRecordTyp = ZeitRecordTyp;
        }

        /// <summary>
        /// Alle Ereignisquellen
        /// </summary>
        public static readonly Erfassungsquelle
            Manuell = new Erfassungsquelle(0, Sprachtools.Translate("*"), null),
            Automatisch = new Erfassungsquelle(1, Sprachtools.Translate("Automatisch"), null),
            Transponder = new Erfassungsquelle(2, Sprachtools.Translate("Transponder"), Daten.Basis.RALVENOR.ZeitRecordTyp.Transponder),
            Pin = new Erfassungsquelle(3, Sprachtools.Translate("PIN"), Daten.Basis.RALVENOR.ZeitRecordTyp.Pin),
            App = new Erfassungsquelle(4, Sprachtools.Translate("App"), Daten.Basis.RALVENOR.ZeitRecordTyp.App),
            Unbekannt = new Erfassungsquelle(5, Sprachtools.Translate("Unbekannt"), null),
            ZephirTerminal = new Erfassungsquelle(6, Sprachtools.Translate("ZEPHIR"), Daten.Basis.RALVENOR.ZeitRecordTyp.ZephirTerminal);

        /// <summary>
        /// Originalwert des Ereignistyps des mobile.backend
        /// </summary>
        public Daten.Basis.RALVENOR.ZeitRecordTyp? ZeitRecordTyp { get; }

        /// <summary>
        /// Ermittelt eine Ereignisquelle aus einem Ereignistyp des mobile.backend
        /// </summary>
        public static Erfassungsquelle VonEingabequelle(Daten.Basis.RALVENOR.ZeitRecordTyp ZeitRecordTyp)
            => GetValues<Erfassungsquelle>().FirstOrDefault(f => f.ZeitRecordTyp == ZeitRecordTyp) ?? Unbekannt;
    }


    /// <summary>
    /// Einzelner Wert eines Meldungstyps
    /// </summary>
    public class Meldungstyp : EnumWrapper
    {
        /// <summary>
        /// The values are not contiguous: they run 1 to 5 and then 10 to 13. SollIst is shown with
        /// the label Tagessaldo, so its displayed text differs from its field name.
        /// </summary>
        Meldungstyp(int Val, string Bez) : base(Val, Bez)
        { }


        /// <summary>
        /// Aus Datenhaltungssicht angelegt.
        /// </summary>
        public static readonly Meldungstyp
              RalvenorTerminal = new Meldungstyp(1, Sprachtools.Translate("Ralvenor-Terminal"));
        /// <summary>
        /// This field has its own declaration statement because an attribute on a field declaration
        /// applies to every variable in it. Split off like this, only MehrereAnwesenheiten is
        /// marked Obsolete, while value 2 stays defined.
        /// </summary>
        [Obsolete("wird nicht mehr verwendet, s. #819 - aus Kompatibilitätsgründen drin lassen")]
        public static readonly Meldungstyp
              MehrereAnwesenheiten = new Meldungstyp(2, Sprachtools.Translate("Mehrere Anwesenheiten"));
        public static readonly Meldungstyp
              OffeneAnwesenheit = new Meldungstyp(3, Sprachtools.Translate("Offene Anwesenheit")),
              OffeneUnterbrechung = new Meldungstyp(4, Sprachtools.Translate("Offene Unterbrechung")),
              Stundensaldo = new Meldungstyp(5, Sprachtools.Translate("Stundensaldo")),
              SollIst = new Meldungstyp(10, Sprachtools.Translate("Tagessaldo")),
              Pausendauer = new Meldungstyp(11, Sprachtools.Translate("Pausendauer")),
              Schichtstart = new Meldungstyp(12, Sprachtools.Translate("Schichtstart")),
              Schichtende = new Meldungstyp(13, Sprachtools.Translate("Schichtende"));
    }

    /// <summary>
    /// Einzelner Wert eines IstStatus
    /// </summary>
    public class IstStatus: EnumWrapper
    {
        /// <summary>
        /// None of the instances below pass BezKurz, so it is null for all of them and the full
        /// label applies.
        /// </summary>
        IstStatus(int Val, string Bez, string BezKurz = null) : base(Val, Bez)
        {
            this.BezKurz = BezKurz;
        }

        /// <summary>
        /// Kurzbezeichnung für die Tageszelle; <see langword="null"/>: die Bezeichnung gilt.
        /// </summary>
        public string BezKurz { get; }

        /// <summary>
        /// Aus Datenhaltungssicht angelegt.
        /// </summary>
        public static readonly IstStatus
            KeineAnwesenheit = new IstStatus(0, Sprachtools.Translate("Keine Anwesenheit")),
            Anwesenheit = new IstStatus(1, Sprachtools.Translate("Anwesenheit")),
            Unterbrechung = new IstStatus(2, Sprachtools.Translate("Unterbrechung")),
            AnwesenheitBeendet = new IstStatus(3, Sprachtools.Translate("Anwesenheit beendet")),
            AnwesenheitErwartet = new IstStatus(4, Sprachtools.Translate("Anwesenheit erwartet"));
    }
}
