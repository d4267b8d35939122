using System;
using System.ComponentModel; // Für Enumeratoren
using System.Linq.Expressions;
using System.Xml.Serialization;
using DatabaseLibrary;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Lagerverwaltung; 
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;

namespace WaWi.Artikel.Inventur
{
    /// <summary>
    /// Fertig is 0, so an uninitialised status reads as finished.
    /// </summary>
    public enum StatusTyp
    {
        Fertig = 0,
        /// <summary>
        /// Laufend also covers release, so it stands for two states.
        /// </summary>
        Laufend = 1, // auch für Freigabe verwendet.
        Bearbeitung = 2
    }

    /// <summary>
    /// The members have no explicit numbers, so their position decides the stored value and new
    /// entries belong only at the end.
    /// </summary>
    public enum Wertbasis
    {
        /// <summary>
        /// Alte Version
        /// </summary>
        Inventurwert,
        /// <summary>
        /// Nicht verwendet
        /// </summary>
        EKPmanuell,
        LetzterEKP,
        /// <summary>
        /// Nicht verwendet.
        /// </summary>
        DurchEKP,
        /// <summary>
        /// Dabei wird auf den Wert abgeschrieben, mit dem der Artikel derzeit im System ausgewiesen wird.
        /// </summary>
        NiederstwertPrinzip,
        /// <summary>
        /// Dieser Methode folgend wird für jeden Artikel jede Position einzeln benachtet.
        ///  Ergebnis ist die Summe aus (Positionsmenge * entsprechender EKP).
        /// </summary>
        DurchLager,
        Herstellungskosten
    }

    public enum Fehlmengenbasis
    {
        /// <summary>
        /// Der niederste EKP der verwendeten Lagerplätze wird verwendet wenn eine Fehlmenge vorhanden ist.
        /// </summary>
        KleinsterEKP,
        /// <summary>
        /// Der höchste EKP der verwendeten Lagerplätze wird verwendet wenn eine Fehlmenge vorhanden ist.
        /// </summary>
        GroessterEKP,
        /// <summary>
        /// Nur von der Zählliste (Feld fehler) verglichen: die Objekte mit dem höchsten EKP zuerst. Nichts im Programm
        /// speichert diesen Wert in inventur.eFehlmengenwert.
        /// </summary>
        ZuwenigEinheiten
    }

    /// <summary>
    /// Decides how the LEO rows and the storage-location stock are combined when articles are
    /// collected.
    /// </summary>
    public enum LogischeVerknüfpung
    {
        /// <summary>
        /// Es werden sowohl die Artikel, die im LEO vorhanden sind, wie auch die im Lagerplatzbestand vorhanden sind erfasst.
        /// </summary>
        Und,
        /// <summary>
        /// Es werden nur die Artikel nicht im LEO vorhanden sind, im Lagerplatzbestand aber schon, erfasst.
        /// </summary>
        Nicht,
        /// <summary>
        /// Es werden nur die Artikel, deren Mengen im LEO und Lagerbestand als fehlende Menge zusammengefasst, bei einem Minus, die komplette Menge erfasst.
        /// </summary>
        Mindestwert
    }

    public enum SeleketionsVerknüpfung
    {
        Und,
        Nicht
    }

    /// <summary>
    /// Lists every combination of batch, serial and drawing numbers; the order fixes the numeric
    /// values.
    /// </summary>
    public enum AufzählungsArt
    {
        Keine,
        Chargen,
        Serien,
        SerieCharge,
        Zeichnung,
        SerieZeichnung,
        ChargeZeichnung,
        SerieChargeZeichnung
    }

    public enum PosFehlmengenauswahl
    {
        /// <summary>
        /// Der niedrigste EKP auf einem LEO-Zeile wird benutzt, sollte der niedrigste EKPs mehrmals vorhanden sein, wird die grösste Menge benutzt.
        /// </summary>
        KleinsterEKP,

        /// <summary>
        /// Der höchste EKP auf einem LEO-Zeile wird benutzt, sollte der höchste EKPs mehrmals vorhanden sein, wird die grösste Menge benutzt.
        /// </summary>
        GroessterEKP
    }

    /// <summary>
    /// iLagerbuchung only carries over quantities that were booked wrong, without producing
    /// inventory differences.
    /// </summary>
    public enum iArt
    {
        iNormalinventur,
        iNullinventur,
        iBewertungsinventur,
        /// <summary>
        /// Hier werden nur nachweislich falsch gebuchte Artikelmengen übertragen um keine Inventurdifferenzen zu verursachen.
        /// </summary>
        iLagerbuchung
    }

    /// <summary>
    /// Options for one count list: selection type, enumeration type, a count and a counter ID.
    /// </summary>
    public struct ZähllistenOption
    {
        public ZähllistenAuswahlArt art;
        public AufzählungsArt aufzählungsart;
        public int anzahl;
        public int zählerID;
    }
}
