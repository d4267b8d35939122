using System;
using System.Collections.Generic;
using System.Linq;
using Daten;
using DatabaseLibrary;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.ZephirEinrichtung;
using WindowsControlLibrary.Misc;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Serials;
using WaWi.Belege.Interfaces;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Stückliste;
using CallaTia;

namespace WaWi.Belege.Serials
{
    public class ObjektnummernGenerator
    {
        
        #region Functions

        /// <summary>
        /// Prüft, ob der Nummerngenerator verwendbar ist. 
        /// Der Nummerngenerator kann nur für Fälle verwendet werden, bei denen keine Nummern vorgegeben werden.
        /// Dieses wird wird im Einzelobjekt gesetzt und sind diese Nummern schon vergeben, dann kann auch nichts passieren.
        /// </summary>
        public static bool NummerngeneratorVerwendbar(IPositionsEinzelObjekt Obj2, WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung Einrichtung, bool IstEinkauf, bool PPS, bool ChargenPflicht, bool Stückliste = false)
        {
            bool SerialvergabeMoeglichKeineLager = false;
            // For PPS and bills of materials the item's batch obligation decides. Otherwise the
            // item must have no serial number handling and the document must be a purchase
            // document.
            if (PPS || Stückliste)
            {
                SerialvergabeMoeglichKeineLager = Lizenzen.CheckExtendedFeature(Lizenzmodul.SchnittstelleWaWiPPS) && ChargenPflicht && Einrichtung.ChargenNrVorschlag && Einrichtung.ChaotischeLagerführung;
            }
            else
            {
                SerialvergabeMoeglichKeineLager = Lizenzen.CheckExtendedFeature(Lizenzmodul.SchnittstelleWaWiPPS)
                              && Einrichtung.ChargenNrVorschlag
                              && Einrichtung.ChaotischeLagerführung
                              && Obj2.Position.BasisArtikel.SerienNrVerw == Artikel.Artikelstamm.SerienNrVerw.Keine
                              && (IstEinkauf || BelegTypen.IstEinkaufbeleg(Obj2.Position.Beleg.BelegTyp)) &&
                              !(Obj2.Position.Beleg.BelegTyp == BelegTyp.Umlagerung); //stimmt schon, darf nicht bei Umlagerung stattfinden
            }

            return SerialvergabeMoeglichKeineLager;
        }

        /// <summary>
        /// Prüft, ob ein Datumsstring im Format yyyyMMdd dem heutigen Datum entspricht.
        /// </summary>        
        /// <returns>Entspricht das angegebene Datum dem heutigen, wird dieses zurückgegeben, sonst null.</returns>
        public static ZephirDate CheckDate_DE(string Date)
        {
            try
            {
                int Tag = Convert.ToInt32(Date.Substring(6, 2));
                int Monat = Convert.ToInt32(Date.Substring(4, 2));
                int Jahr = Convert.ToInt32(Date.Substring(0, 4));
                // Only the day is compared. The result carries the current database time rather
                // than the parsed date.
                if (new ZephirDate(new System.DateTime(Jahr, Monat, Tag)).Datum.Date == DbConnection.Current.GetDate().Date)
                {
                    return new ZephirDate(DbConnection.Current.GetDate());
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Diese Funktion generiert Chargen-Nr oder Zeichnung-Nr.
        /// Beim Springen auf die nächste Chargen- oder Zeichungnummer liefert der Generator auch gleich die Taraanhängerdaten der letzten
        /// Chargen- oder Zeichnungnummer mit (sofern vorhanden). Man beachte aber, dass die Einstellung in den Zephireinrichtung vom
        /// Warenwirtschaftsbediener gewünscht sind.
        /// </summary>
        /// <param name="Obj2">Dieses Einzelobjekt dient als Template für die Einzelobjekte</param>
        /// <param name="Startnummern">Die Startnummern den ersten Einzelobjekte, als Startnummern dienen die Chargennummern der Lagerequ (wenn vorhanden, und wenn gewünscht)</param>
        /// <param name="Menge">Gesamtanzahl an Einzelobjekten, die erstellt werden sollen</param>
        /// <param name="Schrittweite">Wird die Nummer bei einzelnen Chargen oder Zeichnungnummern hochgezählt, dann wird erst nach Thermoetiketten-Per-Charge weitergezählt
        /// 0 = keine individuelle Schrittweite annehmen, da Bemerkungen oder Charge-ID bei Serials geändert werden können
        /// 1 = Thermoetiketten-Per-Charge wird genutzt (wie bisher)</param>
        /// <param name="ErsteNummer">Die erste Nummer der Generierung wird kommt per ByRef zurück</param>
        /// <param name="Nummervorschlagen">wenn true, dann wird der Vorschlag stadtfinden, ansonsten verhält sich der Generator genau wie bisher(exakt wie in einer Versionen vor der 4981(Build))</param>
        /// <param name="IndexAbbruch">der Index bis zu welcher Nummer der Vorschlag eigenständig ist wird hier zurück gegeben</param>
        /// <param name="NeuePeos">rein Information für Aufrufer
        /// damit dieser auch gleich sieht, welche Einzelobjekte gerade neu angelegt werden</param>
        /// <param name="Modus">Definiert alle Attribute für die Serialnumemrngenerierung</param>
        /// <param name="Lagerobjekte">Lagereinzelobjekte</param>
        /// <param name="Maxmenge">Maximale Menge, die alse Einzelobjekte zusammen erzeugen dürfen</param>
        /// <param name="Hochzählencharge">Ermöglicht das Hochzählen von Chargen ohne Änderung der Lagermenge.</param>
        /// <param name="Positionsmenge">PositionsMenge wird für die Prüfung von GetMaximaleObjektMengeUmrechnung benötigt, Berechnung nach Umrechnung.</param>
        /// <param name="SerialBehandlung">SerialBehandlung wird für die Prüfung von GetMaximaleObjektMengeUmrechnung benötigt.</param>
        /// <param name="GesamtMenge">Wird für die PPS benötigt, damit bei verwendung von Sn diese addiert wird.</param>
        /// <param name="StücklistenPos">Wird für Stückliste benötigt.</param>
        public static List<ILagerObjektEx> CN_ZN_Generator(ILagerObjektEx Obj2, string[] Startnummern, decimal Menge,
                                                           int Schrittweite, bool ErsteNummerAusgeben, out string ErsteNummer,
                                                           bool Nummervorschlagen, out int IndexAbbruch, ref List<ILagerObjektEx> NeuePeos, 
                                                           Objektmodus Modus, List<LagerEinzelobjekt> Lagerobjekte, decimal Maxmenge, 
                                                           bool Hochzählencharge, decimal Positionsmenge = 0,
                                                           SerialBehandlung SerialBehandlung = SerialBehandlung.Keine, decimal GesamtMenge = 0,
                                                           SingleObjects StücklistenPos = null)
        {
            // Bei Stücklistenpos wird zurückgegeben, wenn dieses ein Lagereinzelobjekt ist
            bool StücklistenLagerobjekt = Obj2 is SingleObject;

            if (NeuePeos == null)
            {
                NeuePeos = new List<ILagerObjektEx>();            
            }

            List<ILagerObjektEx> Ergebnis = new List<ILagerObjektEx>();

            ErsteNummer = "";
            IndexAbbruch = 0;

            // Negative step values are rejected. 0 and every value of 1 or more are accepted.
            if (Schrittweite != 0 && Schrittweite < 1) { throw new ArgumentException("Die Schrittweite muss 0 oder größer als 1 sein."); }
            // A zero quantity creates nothing, opens no transaction and leaves ErsteNummer empty.
            if (Menge == decimal.Zero) { return Ergebnis; }
            
            DbConnection Conn = DbConnection.Current;
        
            bool ErstesObjekt = true;
            bool SuchenbeiSerials = false;
            bool MaximaleErreicht = false;

            try
            {
                string RefStart = "";
                string AktuelleNummer = "";

                // When only the first number is asked for, nothing is saved and no transaction is
                // opened. Commit and rollback below check the same flag.
                if (!ErsteNummerAusgeben) {  Conn.BeginTransaction_OBSOLETE(); }

                #region Sonderfall

                // A single start number, or none at all, skips the copying from stock objects and
                // is only used as the reference for counting up. Startnummern[0] is only read when
                // a start number is present.
                if (Startnummern != null && Startnummern.Length > 1)
                {
                    if (StücklistenLagerobjekt || (!StücklistenLagerobjekt && ((PositionsEinzelObjekt)Obj2).Position != null && ((PositionsEinzelObjekt)Obj2).Position.EinzelObjekte != null))
                    {
                        // Es sind einzelne Eintraege vorhanden, je der Eintrag ist schon individuell einem Eintrag in EO zugeordnet
                        if (ErsteNummerAusgeben)
                        {
                            ErsteNummer = Startnummern[0];
                            return null;
                        }

                        //Bei Einkaufsbelegen immer auf dem 1. Index vorhandender Lagereinzel-Objekte beginnen
                        for (int i = 0; i < Startnummern.Length; i++) //nur wenn eigene Chargennummern im Eingabedialog eingegeben wurden, wird der Chargen-Generator verwendet
                        {
                            decimal mengeTemplate;

                            // The first entry is copied into the template Obj2, and Obj2 is saved
                            // as the first object. Every later entry creates a new object.
                            if (i == 0)
                            {
                                mengeTemplate = Lagerobjekte[i].Menge;

                                Obj2.Bezeichnung = Lagerobjekte[i].Bezeichnung;
                                Obj2.EtikettenProCharge = Lagerobjekte[i].EtikettenProCharge;
                                Obj2.EinkaufsDatum = Lagerobjekte[i].EinkaufsDatum;
                                Obj2.EKP = Lagerobjekte[i].EKP;
                                Obj2.Hersteller = Lagerobjekte[i].Hersteller;
                                Obj2.HerstellerID = Lagerobjekte[i].HerstellerID;
                                Obj2.HerstellungsDatum = Lagerobjekte[i].HerstellungsDatum;
                                Obj2.Lagerplatz = Lagerobjekte[i].Lagerplatz;
                                Obj2.Lieferant = Lagerobjekte[i].Lieferant;
                                Obj2.LieferantID = Lagerobjekte[i].LieferantID;
                                if (!StücklistenLagerobjekt)
                                {
                                    ((PositionsEinzelObjekt)Obj2).ÜberführungsMenge = Lagerobjekte[i].ÜberführungsMenge;
                                }
                                Obj2.VerfallsDatum = Lagerobjekte[i].VerfallsDatum;
                                Obj2.Version = Lagerobjekte[i].Version;
                                Obj2.Zeichnungsnummer = Lagerobjekte[i].Zeichnungsnummer;
                                if (Modus == Objektmodus.Chargennummern)
                                {
                                    Obj2.Charge = Startnummern[i];
                                }
                                else
                                {
                                    Obj2.Zeichnungsnummer = Startnummern[i];
                                }

                                if (mengeTemplate <= Menge)
                                {
                                    // GesamtMenge - Menge is used as the amount already taken.
                                    // Maxmenge caps the total, so an object that would pass it
                                    // only gets the part that is left up to Maxmenge.
                                    if ((mengeTemplate + (GesamtMenge - Menge)) <= Maxmenge)
                                    {
                                        Obj2.Menge = mengeTemplate;

                                        Menge -= mengeTemplate;
                                        GesamtMenge += Obj2.Menge;

                                        Obj2.Save();
                                        NeuePeos.Add(Obj2);
                                        Ergebnis.Add(Obj2);

                                        if (Menge == decimal.Zero)
                                        {
                                            break;
                                        }
                                        // After the template has been filled the loop goes on with
                                        // the next index, so the new-object code below is never
                                        // run for index 0.
                                        continue;
                                    }
                                    else
                                    {
                                        Obj2.Menge = Maxmenge - (GesamtMenge - Menge);
                                        GesamtMenge += Obj2.Menge;
                                        Obj2.Save();
                                        NeuePeos.Add(Obj2);
                                        Ergebnis.Add(Obj2);
                                        break;
                                    }
                                }
                                else
                                {
                                    if (GesamtMenge <= Maxmenge)
                                    {
                                        Obj2.Menge = Menge;
                                        GesamtMenge += Obj2.Menge;
                                        Obj2.Save();
                                        NeuePeos.Add(Obj2);
                                        Ergebnis.Add(Obj2);
                                        break;
                                    }
                                    else
                                    {
                                        Obj2.Menge = Maxmenge - (GesamtMenge - Menge);
                                        GesamtMenge += Obj2.Menge;
                                        Obj2.Save();
                                        NeuePeos.Add(Obj2);
                                        Ergebnis.Add(Obj2);
                                        break;
                                    }
                                }
                            }

                            // Creation stops as soon as the position or bill-of-materials quantity
                            // has been reached. A message is shown in that case.
                            if (!StücklistenLagerobjekt && !WeitereObjekteMöglich(GesamtMenge, ((PositionsEinzelObjekt)Obj2).Position, true, 0, SerialBehandlung.Keine) ||
                                StücklistenLagerobjekt && !WeitereObjekteMöglich(GesamtMenge, null, true, Positionsmenge, SerialBehandlung))
                            {
                                break;
                            }

                            ILagerObjektEx Neu = null;
                            if (!StücklistenLagerobjekt)
                            {
                                Neu = new PositionsEinzelObjekt(((PositionsEinzelObjekt)Obj2).Position);
                            }
                            else
                            {
                                //Nach der Stücklistenänderung dürfte es keine Wiederholungen der Serials mehr geben.
                                ILagerObjekt lastSingleObject = Obj2;
                                if (StücklistenPos.Count != 0)
                                {
                                    lastSingleObject = StücklistenPos.LastObject();
                                }
                                // lastSingleObject keeps the template when StücklistenPos is empty,
                                // and LagerplatzID is read from it straight away.
                                Neu = StücklistenPos.New(lastSingleObject.LagerplatzID, StücklistenPos);
                            }
                            Neu.Menge = Menge;
                            if (!StücklistenLagerobjekt)
                            {
                                ((PositionsEinzelObjekt)Neu).ÜberführungsMenge = Menge;
                            }
                            Neu.Bemerkungen = Lagerobjekte[i].Bemerkungen;
                            Neu.Bezeichnung = Lagerobjekte[i].Bezeichnung;
                            Neu.EtikettenProCharge = Lagerobjekte[i].EtikettenProCharge;
                            Neu.EinkaufsDatum = Lagerobjekte[i].EinkaufsDatum;
                            Neu.EKP = Lagerobjekte[i].EKP;
                            Neu.Hersteller = Lagerobjekte[i].Hersteller;
                            Neu.HerstellerID = Lagerobjekte[i].HerstellerID;
                            Neu.HerstellungsDatum = Lagerobjekte[i].HerstellungsDatum;
                            Neu.Lagerplatz = Lagerobjekte[i].Lagerplatz;
                            Neu.Lieferant = Lagerobjekte[i].Lieferant;
                            Neu.LieferantID = Lagerobjekte[i].LieferantID;
                            if (!StücklistenLagerobjekt)
                            {
                                ((PositionsEinzelObjekt)Neu).ÜberführungsMenge = Lagerobjekte[i].ÜberführungsMenge;
                            }
                            Neu.VerfallsDatum = Lagerobjekte[i].VerfallsDatum;
                            Neu.Version = Lagerobjekte[i].Version;
                            Neu.Zeichnungsnummer = Lagerobjekte[i].Zeichnungsnummer;
                            if (Modus == Objektmodus.Chargennummern)
                            {
                                Neu.Charge = Startnummern[i];
                            }
                            else
                            {
                                Neu.Zeichnungsnummer = Startnummern[i];
                            }

                            AktuelleNummer = Startnummern[i];

                            decimal LSEM;
                            LSEM = Lagerobjekte[i].Menge;
                            if (LSEM <= Menge)
                            {
                                if ((LSEM + (GesamtMenge - Menge)) <= Maxmenge)
                                {
                                    // Only the last stock entry may take the whole rest of the
                                    // quantity. With Hochzählencharge it keeps its stock quantity,
                                    // so numbers can be counted up without changing stock.
                                    if (i == Lagerobjekte.Count - 1)
                                    {
                                        if (GesamtMenge <= Maxmenge)
                                        {
                                            // vorhaben: Menge ignorieren damit Hochzählencharge unendlich viele Etiketten ohne Lagerpleatzänderung erstellen kann.
                                            if (Hochzählencharge)
                                            {
                                                Neu.Menge = LSEM;
                                            }
                                            else
                                            {
                                                Neu.Menge = Menge;
                                            }
                                        }
                                        else
                                        {
                                            Neu.Menge = Maxmenge - (GesamtMenge - Menge);
                                        }
                                        Menge = 0;
                                    }
                                    else
                                    {
                                        Neu.Menge = LSEM;
                                        Menge -= Neu.Menge;
                                    }

                                    GesamtMenge += Neu.Menge;
                                    Neu.Save();
                                    NeuePeos.Add(Neu);
                                    Ergebnis.Add(Neu);

                                    if (Menge == decimal.Zero)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    Neu.Menge = Maxmenge - (GesamtMenge - Menge);
                                    GesamtMenge += Neu.Menge;
                                    Neu.Save();
                                    NeuePeos.Add(Neu);
                                    Ergebnis.Add(Neu);
                                    break;
                                }
                            }
                            else
                            {
                                // The conditional expression takes effect after the comparison, so
                                // the left side compares Menge + (GesamtMenge - Menge) with
                                // Maxmenge.
                                Neu.Menge = Menge + (GesamtMenge - Menge) <= Maxmenge ? Menge : Maxmenge - (GesamtMenge - Menge);
                                GesamtMenge += Neu.Menge;
                                Neu.Save();
                                NeuePeos.Add(Neu);
                                Ergebnis.Add(Neu);
                                break;
                            }
                        } //for i

                        //jetzt erstmal aufhören mit der Generierung, da alle einzelobjekte mit ihren individuellen nummer verknüpft sind
                        //hochzählen nur, wenn es eingestellt ist
                        if (!Hochzählencharge || (!StücklistenLagerobjekt && !WeitereObjekteMöglich(GesamtMenge, ((PositionsEinzelObjekt)Obj2).Position, false, 0, SerialBehandlung.Keine)
                             || StücklistenLagerobjekt && !WeitereObjekteMöglich(GesamtMenge, null, true, Positionsmenge, SerialBehandlung)))
                        {
                            MaximaleErreicht = true;
                        }
                        else
                        {
                            RefStart = AktuelleNummer;
                            ErstesObjekt = false;
                            SuchenbeiSerials = true;
                            //...und jetzt nach neuen Nummer suchen für den NeuePos-Eintrag
                            if (!StücklistenLagerobjekt)
                            {
                                Menge = GetMaximaleObjektMengeUmrechnung(((PositionsEinzelObjekt)Obj2).Position);
                            }
                            else
                            {
                                Menge = GetMaximaleObjektMengeUmrechnung(null, Positionsmenge, SerialBehandlung);
                            }

                            // The quantity still left to be generated is the maximum position
                            // quantity less what the copied entries already hold.
                            Menge -= GesamtMenge;
                        }

                    }
                    else
                    {
                        RefStart = Startnummern[0];
                    }
                }
                else
                {
                    RefStart = Startnummern != null && Startnummern.Length > 0 ? Startnummern[0] : "";
                }
                #endregion

                if (!MaximaleErreicht)
                {

                    int AnzahlAnzulegenderEO;

                    if (Schrittweite == 0)
                    {
                        AnzahlAnzulegenderEO = 1; //das alte Verhalten
                        // Schrittweite 0 means one object that carries the whole quantity. The
                        // step is set to that quantity so the clamp below does not cut it.
                        Schrittweite = Convert.ToInt32(Math.Abs(Menge)); //Hochzählen, wenn Schrittweite überschritten wird
                    }
                    else
                    {
                        // The object count is the absolute quantity divided by the step, rounded
                        // up. Menge 10 with Schrittweite 4 gives 2 plus 1 for the remainder, so 3
                        // objects.
                        AnzahlAnzulegenderEO = Convert.ToInt32(Math.Floor(Math.Abs(Menge) / Schrittweite));
                        if (Math.Abs(Menge) % Schrittweite != decimal.Zero) { AnzahlAnzulegenderEO++; }
                    }

                    int x = 0;
                    string nextChargeNo = "";
                    string prefix = "";

                    ZephirDate Datum = null;
                    bool nummerNachSystemduem = false;

                    if (Nummervorschlagen)
                    {
                        // zunächst, prüfen, ob die angefangene Nummer vom cmbChargennummern- eine verwertbare Anfang hergibt
                        // wichtig insb. für Wareneingangsbuch, da hier riesige Mengen an Einzelobjekten durchgegangen werden
                        if (RefStart.Length == 12 && Int32.TryParse(RefStart.Substring(8), out x))
                        {
                            prefix = RefStart.Substring(0, 8);
                            Datum = CheckDate_DE(prefix);
                            nummerNachSystemduem = Datum != null;
                        }

                        if (!nummerNachSystemduem)
                        {
                            // The stored running number is only taken up when it starts with
                            // today's date, so the counter goes back to 1 on each new day.
                            nextChargeNo = Conn.gettext(@"SELECT aWert FROM laufendenummern WHERE aBez='aChargenNr'");
                            //erst die vom heutigen Tag nehmen, wenn diese noch nicht verwendet wurde...
                            prefix = Conn.GetDate().ToString("yyyyMMdd");
                            if (nextChargeNo.Length == 12 && nextChargeNo.StartsWith(prefix) && Int32.TryParse(nextChargeNo.Substring(8), out x))
                            {
                                prefix = nextChargeNo.Substring(0, 8);
                                Datum = CheckDate_DE(prefix);
                                nummerNachSystemduem = Datum != null;
                            }
                        }

                        if (!nummerNachSystemduem)
                        {
                            //sonst einfach den Tag von heute und den Zähler auf 1 setzen
                            Datum = new ZephirDate(Conn.GetDate());
                            prefix = Datum.Datum.ToString("yyyyMMdd");
                            x = 1;
                            
                        }
                    }
                    #region Zeichnung bzw. Chargen-Nummern hochzählen

                    decimal SubtrahierendeMenge;
                    decimal SchrittweiteNichtZufielAbgezogen;
                    SubtrahierendeMenge = Menge;
                    // The step is clamped to the range 0 to Menge, so a step larger than the whole
                    // quantity yields one object with the full quantity. With a negative Menge the
                    // absolute quantity bounds the step, which then carries the sign of Menge.
                    SchrittweiteNichtZufielAbgezogen = Math.Sign(Menge) * FMath.Clamp(Schrittweite, 0, Math.Abs(Menge));
                    decimal restmenge = -SchrittweiteNichtZufielAbgezogen;

                    bool ummerubernehmen = false;
                    do
                    {
                        #region Generierung der Seriennummer
                        if (Nummervorschlagen)
                        {
                            //weiter vom letzte Vorkommnis der cmbChargennummern im Warenausgang und gezogenseni Chargennummern im WAE
                            x = Convert.ToInt32(Conn.getScalar("SELECT DISTINCT Nummer FROM " +
                                "(SELECT SUBSTRING(aChargenNummer,9,10) AS Nummer FROM lagereinzelobjekte WHERE aChargenNummer LIKE " + DbTools.ValueToDBValue(prefix + "%") + " " +
                                " UNION " +
                                " SELECT SUBSTRING(aCharge, 9, 10) AS Nummer FROM bestellungartikelobjekt WHERE aCharge LIKE " + DbTools.ValueToDBValue(prefix + "%") + ") X ORDER BY 1 DESC LIMIT 1"));

                            x++;
                            // A four-digit counter follows the eight-digit date, for example
                            // 20240131 plus 7 gives 202401310007. Counters above 9999 produce
                            // longer numbers.
                            nextChargeNo = prefix + x.ToString("D4");

                            //wenn man über Tastatur eine Chargennummer von 1 auf 2 (usw.) ändert, dann bekommt das zweite LEO-Objekt die Nummer 3, da bereits der Platz in der Liste mit der 2 behaftet ist
                            if (NeuePeos.Count > 0 && !string.IsNullOrEmpty(NeuePeos.Last().Charge) && NeuePeos.Last().Charge.ToString()[NeuePeos.Last().Charge.ToString().Length - 1].ToString() != nextChargeNo && Hochzählencharge)
                            {
                                ummerubernehmen = true;
                            }

                        }
                        else
                        {
                            // Without a proposal the first object keeps the reference number, and
                            // each later object counts up from the number before it. IndexAbbruch
                            // counts how many numbers were produced this way.
                            nextChargeNo = ErstesObjekt ? RefStart : Objektnummern.Increment(nextChargeNo);
                            IndexAbbruch++;
                        }
                        #endregion


                        // In preview mode the first number is returned before any object is
                        // created or saved, and the method then returns null instead of a list.
                        if (ErsteNummerAusgeben)
                        {
                            ErsteNummer = nextChargeNo;
                            return null;
                        }

                        ILagerObjektEx NeuePos;
                        if (ErstesObjekt)
                        {
                            // The first object created is the template itself, so its own fields
                            // are overwritten and saved.
                            NeuePos = Obj2;
                        }
                        else if (!StücklistenLagerobjekt)
                        {
                            NeuePos = new PositionsEinzelObjekt(((PositionsEinzelObjekt)Obj2).Position.BestellungsPosition)
                            {
                                Bemerkungen = Obj2.Bemerkungen,
                                Bezeichnung = Obj2.Bezeichnung,
                                EtikettenProCharge = Obj2.EtikettenProCharge,
                                EinkaufsDatum = Obj2.EinkaufsDatum,
                                EKP = Obj2.EKP,
                                Hersteller = Obj2.Hersteller,
                                HerstellerID = Obj2.HerstellerID,
                                HerstellungsDatum = Obj2.HerstellungsDatum,
                                MHD = Obj2.MHD,
                                Lagerplatz = Obj2.Lagerplatz,
                                Lieferant = Obj2.Lieferant,
                                LieferantID = Obj2.LieferantID,
                                VerfallsDatum = Obj2.VerfallsDatum,
                                Version = Obj2.Version,
                                Charge = ummerubernehmen ? nextChargeNo : Obj2.Charge,
                                Zeichnungsnummer = Obj2.Zeichnungsnummer
                            };
                        }
                        else
                        {
                            ILagerObjekt lastSingleObject = Obj2;
                            if (StücklistenPos.Count != 0)
                            {
                                lastSingleObject = StücklistenPos.LastObject();
                            }
                            NeuePos = StücklistenPos.New(lastSingleObject.LagerplatzID, StücklistenPos);
                            NeuePos.Bemerkungen = Obj2.Bemerkungen;
                            NeuePos.Bezeichnung = Obj2.Bezeichnung;
                            NeuePos.EtikettenProCharge = Obj2.EtikettenProCharge;
                            NeuePos.EinkaufsDatum = Obj2.EinkaufsDatum;
                            NeuePos.EKP = Obj2.EKP;
                            NeuePos.Hersteller = Obj2.Hersteller;
                            NeuePos.HerstellerID = Obj2.HerstellerID;
                            NeuePos.HerstellungsDatum = Obj2.HerstellungsDatum;
                            NeuePos.MHD = Obj2.MHD;
                            NeuePos.Lagerplatz = Obj2.Lagerplatz;
                            NeuePos.Lieferant = Obj2.Lieferant;
                            NeuePos.LieferantID = Obj2.LieferantID;
                            NeuePos.VerfallsDatum = Obj2.VerfallsDatum;
                            NeuePos.Version = Obj2.Version;
                            NeuePos.Charge = Obj2.Charge;
                            NeuePos.Zeichnungsnummer = Obj2.Zeichnungsnummer;
                        }
                        // Only the last object to be created takes the running remainder; every
                        // earlier one takes a full step.
                        NeuePos.Menge = (AnzahlAnzulegenderEO == 1 ? SubtrahierendeMenge : SchrittweiteNichtZufielAbgezogen);

                        // An empty number with a reference present falls back to the reference
                        // counted up by one.
                        if (string.IsNullOrEmpty(nextChargeNo) && !string.IsNullOrEmpty(RefStart))
                        {
                            if ((Modus == Objektmodus.Chargennummern && (SuchenbeiSerials || string.IsNullOrEmpty(NeuePos.Charge))) ||
                                (Modus == Objektmodus.Zeichnungsnummern && (SuchenbeiSerials || string.IsNullOrEmpty(NeuePos.Zeichnungsnummer))))
                            {
                                nextChargeNo = Objektnummern.Increment(RefStart);
                            }
                        }

                        if (!StücklistenLagerobjekt)
                        {
                            ((PositionsEinzelObjekt)NeuePos).ÜberführungsMenge = NeuePos.Menge;
                        }

                        if (Modus == Objektmodus.Chargennummern)
                        {
                            // An existing charge or drawing number is only overwritten while
                            // counting up after copied entries (SuchenbeiSerials) or when it is
                            // empty.
                            if (SuchenbeiSerials || string.IsNullOrEmpty(NeuePos.Charge))
                            {
                                NeuePos.Charge = nextChargeNo;
                            }
                        }
                        else
                        {
                            if (SuchenbeiSerials || string.IsNullOrEmpty(NeuePos.Zeichnungsnummer))
                            {
                                NeuePos.Zeichnungsnummer = nextChargeNo;
                            }
                        }

                        NeuePos.Save();
                        NeuePeos.Add(NeuePos);
                        Ergebnis.Add(NeuePos);

                        SubtrahierendeMenge += restmenge;
                        AnzahlAnzulegenderEO--;

                        ErstesObjekt = false;
                        x++;

                    } while (AnzahlAnzulegenderEO > 0);

                    #endregion

                    
                    if (Nummervorschlagen)
                    {
                        //Systemdatum mit aktueller Chargennummer updaten, wenn da einfach einfach ohne conn.update gemacht wird
                        string gespeicherteNummer = Conn.gettext(@"SELECT aWert FROM laufendenummern WHERE aBez='aChargenNr'");

                        nummerNachSystemduem = false;

                        // The stored running number is only replaced when it is a 12-character
                        // number whose counter lies below the next counter and whose date is not
                        // later than the one used.
                        if (gespeicherteNummer.Length == 12)
                        {
                            int tmpInt = 0;
                            nummerNachSystemduem = Int32.TryParse(gespeicherteNummer.Substring(8), out tmpInt);

                            if (tmpInt >= x || CheckDate_DE(gespeicherteNummer.Substring(0, 8)) > Datum)
                            {
                                nummerNachSystemduem = false;
                            }
                        }

                        if (nummerNachSystemduem) //Im Laufe der Generierung wurde die Nummer verwendet, der Count basiert auf der letzen verwendeten Nummer
                        {
                            Conn.nonquery("UPDATE laufendenummern SET aWert=" + DbTools.ValueToDBValue(nextChargeNo) + " WHERE aBez='aChargenNr'");
                        }

                    }
                }
                MaximaleErreicht = true;

                // The commit is only reached when no exception has occurred. On an exception the
                // error is reported and rolled back, and the objects created up to that point are
                // still returned.
                if (!ErsteNummerAusgeben) { Conn.Commit_OBSOLETE(); }
            }
            catch (Exception ex)
            {
                VerweisManager.SendException(ex);
                if (Conn != null && !ErsteNummerAusgeben) { Conn.Rollback_OBSOLETE(); }
            }

            return Ergebnis;
        }

        /// <summary>
        /// Gibt die Maximalmenge je nach legt addiert zurück.
        /// Zephir-Einrichtung.MengenangabenNKS
        /// Rundung durch lagertoolkit umgestellt.
        /// </summary>
        /// <param name="Pos">Gibt die Positiondaten wieter, wenn es sich um einen Belegfall handelt.</param>
        /// <param name="Positionsmenge">Gibt die Positionsmenge für die Ausgabe wieter, wenn nur der Lagerbild-Serial angepasst werden soll.</param>
        /// <param name="SerialBehandlung">Gibt die Serialbehandlung für die Ausgabe wieter, wenn nur der Lagerbild-Serial angepasst werden soll.</param>
        public static decimal GetMaximaleObjektMengeUmrechnung(IArtikelPosition Pos, decimal Positionsmenge = 0, SerialBehandlung SerialBehandlung = SerialBehandlung.Keine)
        {
            decimal menge;
            ZephirEinrichtung Zephirtemp = ZephirEinrichtung.GetEinrichtung();
            // Without a position the caller's quantity is used unconverted. With a position the
            // purchase quantity is converted to stock units, unless the sales unit was chosen.
            decimal PositionMenge = Pos == null ? Positionsmenge : Pos.Menge;
            SerialBehandlung SerialArt = Pos == null ? SerialBehandlung : Pos.SerialBehandlung;
            menge = Pos == null ? PositionMenge : Pos.bVerkaufseinheitAusgewählt ? PositionMenge : PositionMenge * Pos.FaktorEkZuLagerZurBerechnung;

            if (Pos != null)
            {
                menge = WaWi.Belege.Base.PositionsToolkit.RundungsMengeEkZuLagerKorrigiert(Pos, menge, false, false); // Ticket#8162 Runden auf die letzte Nachkommastelle kaufmaennisch
            }
            // Serial handling counts whole units, so the value is rounded to an integer. Otherwise
            // it is rounded to the configured number of quantity decimals.
            if (SerialArt != SerialBehandlung.Keine) { return Math.Round(menge); }
            else { return Math.Round(menge, Zephirtemp.MengenangabenNKS); }
        }

        /// <summary>
        /// Prüft, ob noch weitere Einzelobjekte angelegt werden können.
        /// </summary>
        /// <param name="GesamtMenge"></param>
        /// <param name="Pos"></param>
        /// <param name="Meldungausgeben">Meldung an den Benutzer, dass Einzelobjekt nicht mehr angelegt werden können, da die Menge überschritten wurde.</param>
        /// <param name="Positionsmenge">PositionsMenge wird für die Prüfung von GetMaximaleObjektMengeUmrechnung benötigt, Berechnung vor Umrechnung.</param>
        /// <param name="SerialBehandlung">SerialBehandlung wird für die Prüfung von GetMaximaleObjektMengeUmrechnung benötigt.</param>
        /// <returns></returns>
        public static bool WeitereObjekteMöglich(decimal GesamtMenge, IArtikelPosition Pos, bool Meldungausgeben, decimal Positionsmenge = 0, SerialBehandlung SerialBehandlung = SerialBehandlung.Keine)
        {
            decimal maximaleMenge = GetMaximaleObjektMengeUmrechnung(Pos, Positionsmenge, SerialBehandlung);

            // Vorzeichen überprüfen
            if (maximaleMenge >= decimal.Zero && GesamtMenge >= maximaleMenge || maximaleMenge <= decimal.Zero && GesamtMenge <= maximaleMenge) 
            {
                if (Meldungausgeben)
                {
                    VerweisManager.SendMessage(Sprachtools.Translate("Es können keine weiteren Objekte angelegt werden, da sonst die Menge überschritten wird."));
                }
                return false;
            }

            return true;
        }
        /// <summary>
        /// Prüft, ob noch weitere Einzelobjekte angelegt werden können.
        /// Überladung, welche für Stücklisten verwendet wird, Stücklisten kennen jedoch das Absenkflag.
        /// </summary>
        /// <param name="GesamtMenge"></param>
        /// <param name="Pos"></param>
        /// <param name="Meldungausgeben">Meldung an den Benutzer, dass Einzelobjekt nicht mehr angelegt werden können, da die Menge überschritten wurde.</param>
        /// <param name="SerialBehandlung">SerialBehandlung wird für die Prüfung von GetMaximaleObjektMengeUmrechnung benötigt.</param>
        /// <returns></returns>
        public static bool WeitereObjekteMöglich(decimal GesamtMenge, SingleObjects Pos, bool Meldungausgeben, SerialBehandlung SerialBehandlung = SerialBehandlung.Keine)
        {
            // The bill-of-materials overload takes its limit straight from Pos.Menge, with no unit
            // conversion or rounding.
            decimal maximaleMenge = Pos.Menge;

            // Vorzeichen überprüfen
            if (maximaleMenge >= decimal.Zero && GesamtMenge >= maximaleMenge || maximaleMenge <= decimal.Zero && GesamtMenge <= maximaleMenge)
            {
                if (Meldungausgeben)
                {
                    VerweisManager.SendMessage(Sprachtools.Translate("Es können keine weiteren Objekte angelegt werden, da sonst die Menge überschritten wird."));
                }
                return false;
            }

            return true;
        }

        #endregion
    }
}
