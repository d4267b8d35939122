using System;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using FormularModul;
using static FormularModul.Formularmasken;
using WaWi.Pakete;

namespace WaWi.Pakete
{
    /// <summary>
    /// Builds the DataSet for the goods accompanying note: one header table with a single row, and
    /// one line table whose rows are tagged as article, package or batch rows.
    /// </summary>
    public class Druck_Warenbegleitschein
    {
        #region Drucken - Warenbegleitschein
        /// <summary>
        /// Positions are grouped by delivery note, follow-up position and batch before any row is
        /// written, so the order of ArtikelPositionen decides where nested packages are inserted.
        /// </summary>
        public static PreviewForm Drucken(Sendung3 Sendung)
        {
            DataSet ds = new DataSet();
            /* Tabelle vom Kopf erstellen */
            DataTable TabWarenbegleitschein = new DataTable("Warenbegleitschein");

            /* Spalten erzeugen */
            DataColumn WarenbegleitscheinID = TabWarenbegleitschein.Columns.Add("dchID", typeof(int));
            DataColumn Sendungsnummer = TabWarenbegleitschein.Columns.Add("dchSendungsNr", typeof(string));
            DataColumn Datum = TabWarenbegleitschein.Columns.Add("dchDatum", typeof(string));
            DataColumn Uhrzeit = TabWarenbegleitschein.Columns.Add("dchUhrzeit", typeof(string));
            DataColumn LieferWerk = TabWarenbegleitschein.Columns.Add("dchLiefWerk", typeof(string));
            DataColumn LieferNr = TabWarenbegleitschein.Columns.Add("dchLiefNr", typeof(string));
            DataColumn EmpfangWerk = TabWarenbegleitschein.Columns.Add("dchEmpfWerk", typeof(string));
            DataColumn EmpfangNr = TabWarenbegleitschein.Columns.Add("dchEmpfNr", typeof(string));
            DataColumn Empfänger = TabWarenbegleitschein.Columns.Add("dchEmpf", typeof(string));
            DataColumn Empfaenger2 = TabWarenbegleitschein.Columns.Add("dchEmpf2", typeof(string));
            DataColumn Empfaenger3 = TabWarenbegleitschein.Columns.Add("dchEmpf3", typeof(string));
            DataColumn Abladestelle = TabWarenbegleitschein.Columns.Add("dchAbl", typeof(string));
            DataColumn Lagerort = TabWarenbegleitschein.Columns.Add("dchLagerort", typeof(string));
            DataColumn Versandart = TabWarenbegleitschein.Columns.Add("dchVersandart", typeof(string));
            DataColumn TransportNr = TabWarenbegleitschein.Columns.Add("dchFrF", typeof(string));
            DataColumn FrachtführerNr = TabWarenbegleitschein.Columns.Add("dchFrFNr", typeof(string));
            DataColumn Gewicht = TabWarenbegleitschein.Columns.Add("dchGewicht", typeof(string));
            DataColumn Feld3_1 = TabWarenbegleitschein.Columns.Add("dchAnschr1", typeof(string));
            DataColumn Feld3_2 = TabWarenbegleitschein.Columns.Add("dchAnschr2", typeof(string));
            DataColumn Feld3_3 = TabWarenbegleitschein.Columns.Add("dchAnschr3", typeof(string));


            /* Tabelle vom Positionen erstellen */
            DataTable TabWarenbegleitscheinZeile = new DataTable("WarenbegleitscheinZeile");

            /* Spalten erzeugen */
            DataColumn WarenbegleitscheinZeileID = TabWarenbegleitscheinZeile.Columns.Add("dcID", typeof(int));
            DataColumn WarenbegleitscheinZeileTag = TabWarenbegleitscheinZeile.Columns.Add("dcTag", typeof(int));
            DataColumn LieferscheinNr = TabWarenbegleitscheinZeile.Columns.Add("dcLsNr", typeof(string));
            DataColumn LieferscheinDatum = TabWarenbegleitscheinZeile.Columns.Add("dcLsDatum", typeof(string));
            DataColumn Menge = TabWarenbegleitscheinZeile.Columns.Add("dcMenge", typeof(string));
            DataColumn Einheit = TabWarenbegleitscheinZeile.Columns.Add("dcEinheit", typeof(string));
            DataColumn Bezeichnung = TabWarenbegleitscheinZeile.Columns.Add("dcArtBez", typeof(string));
            DataColumn BestellNr = TabWarenbegleitscheinZeile.Columns.Add("dcBestNr", typeof(string));
            DataColumn SachnummerKunde = TabWarenbegleitscheinZeile.Columns.Add("dcSachNrKunde", typeof(string));
            DataColumn SachnummerLieferant = TabWarenbegleitscheinZeile.Columns.Add("dcSachNrLief", typeof(string));
            DataColumn LsPos = TabWarenbegleitscheinZeile.Columns.Add("dcLsPos", typeof(string));
            DataColumn Packmittelbezeichnung = TabWarenbegleitscheinZeile.Columns.Add("dcPackmittel", typeof(string));
            DataColumn MengePack = TabWarenbegleitscheinZeile.Columns.Add("dcMengePack", typeof(string));
            DataColumn SachnummerPM = TabWarenbegleitscheinZeile.Columns.Add("dcSachNrPM", typeof(string));
            DataColumn LabelkennzCode = TabWarenbegleitscheinZeile.Columns.Add("dcLabKennCode", typeof(string));
            DataColumn Fuellmenge = TabWarenbegleitscheinZeile.Columns.Add("dcFuellmenge", typeof(string));
            DataColumn PSN_von = TabWarenbegleitscheinZeile.Columns.Add("dcPSNvon", typeof(string));
            DataColumn PSN_Bis = TabWarenbegleitscheinZeile.Columns.Add("dcPSNbis", typeof(string));
            DataColumn Chargennummer = TabWarenbegleitscheinZeile.Columns.Add("dcCharge", typeof(string));

            DataRow HeaderZeile;

            // Argumentation für die Reihenfolge: 
            // Es kann passieren, dass nicht jede Ebene im Vorgänger auftaucht. Daher ist eine reihenfolgeabhängige 
            // Durchführung der Druckaufbereitung zwingend nötig, da eine Summenbildung übersprungene Ebenen mitnimmt
            // und sich ein Ansatz direkt aus der Datenbank schwierig gestalten könnte.       
            // Allerdings müssen die Packstücke dennoch in einer gewissen Reihenfolge aufgelistet werden. Ist dabei die Trennung bzw. 
            // die Rückführung der Splittung bekannt, kann man dennoch mit der Summenbildung arbeiten und bei Bedarf Zeilen einfügen.

            #region -- Aufnahme der Anbindung des Kopfs --
            // erste Zeile des Datensatzes befüllen
            string KVDAwerk = "";
            string KVDAabladestelle = "";
            string KLagerKunde = "";
            string KundenNrLAUT = "";
            string Kurz = WindowsControlLibrary.Mandanten.Mandant.Current.Firma1;

            string Straße = "";
            string PLZ_Ort = "";
            string Kundenstraße = "";
            string Kunden_PLZ_Ort = "";

            WindowsControlLibrary.AnschriftControls.Anschrift MandantAnschrift = WindowsControlLibrary.Mandanten.Mandant.Current.Anschrift;
            if (MandantAnschrift != null)
            {
                Straße = MandantAnschrift.Straße;
                // Prefixes the country code with a dash only when a country is set, giving
                // "<code>-<zip> <town>"; otherwise just "<zip> <town>".
                PLZ_Ort = (MandantAnschrift.LandID > 0 ? MandantAnschrift.Ländercode + "-" : "") + MandantAnschrift.Plz + " " + MandantAnschrift.Ort;
            }

            List<Sendung3Position> ListeSendungsposition = Sendung.ArtikelPositionen;

            // Kundenanbindungsdaten aus einer beliebigen Position
            foreach (Sendung3Position Sendungsposition in ListeSendungsposition)
            {
                // The first position with a non-empty VDA plant supplies all customer header data.
                // If no position has one, these fields stay empty and the recipient falls back to
                // SendungKundeBez.
                if (Sendungsposition.Lieferschein != null && Sendungsposition.Lieferschein.VDAwerk != "")
                {
                    KVDAwerk = Sendungsposition.Lieferschein.VDAwerk;
                    KVDAabladestelle = Sendungsposition.Lieferschein.VDAabladestelle;
                    KLagerKunde = Sendungsposition.Lieferschein.LagerKunde;
                    // Takes the second line of the returned text, so that text must contain at
                    // least one CRLF or indexing throws.
                    KundenNrLAUT = Sendung3Lieferschein.KundenNrBezAusLieferschein(Sendungsposition.HauptbelegPositionID).Split(new string[] { "\r\n" }, StringSplitOptions.None)[1];
                    Kundenstraße = Sendungsposition.Lieferschein.Straße;
                    Kunden_PLZ_Ort = Sendungsposition.Lieferschein.PLZ + " " + Sendungsposition.Lieferschein.Ort;
                    break;
                }
            }


            HeaderZeile = TabWarenbegleitschein.NewRow();
            // The line table also uses ID 1 everywhere, which ties every line row to this single
            // header row.
            HeaderZeile[WarenbegleitscheinID] = 1;
            HeaderZeile[Sendungsnummer] = Sendung.Nummer.ToString();
            HeaderZeile[Datum] = Sendung.Übergabe.ToShortDateString();
            HeaderZeile[Uhrzeit] = Sendung.Übergabe.ToShortTimeString();
            HeaderZeile[LieferWerk] = "1";
            HeaderZeile[LieferNr] = Sendung.Verladung.Sendernummer;
            HeaderZeile[EmpfangWerk] = KVDAwerk;
            HeaderZeile[EmpfangNr] = "";
            HeaderZeile[Empfänger] = string.IsNullOrEmpty(KundenNrLAUT) ? Sendung.SendungKundeBez : KundenNrLAUT;
            HeaderZeile[Empfaenger2] = Kundenstraße;
            HeaderZeile[Empfaenger3] = Kunden_PLZ_Ort;
            HeaderZeile[Abladestelle] = KVDAabladestelle;
            HeaderZeile[Lagerort] = KLagerKunde;
            HeaderZeile[Versandart] = Sendung.Transportmittel;
            HeaderZeile[TransportNr] = Sendung.Verladung.FrachtführerNr;
            HeaderZeile[FrachtführerNr] = Sendung.Frachtführernummer;
            // Formats with one decimal in the current culture, for example 1234.56 becomes
            // "1,234.6" under an English culture.
            HeaderZeile[Gewicht] = Sendung.RekursiveMasse.ToString("n1");
            HeaderZeile[Feld3_1] = Kurz;
            HeaderZeile[Feld3_2] = Straße;
            HeaderZeile[Feld3_3] = PLZ_Ort;
            TabWarenbegleitschein.Rows.Add(HeaderZeile);

            #endregion

            // Einheiten-Array einmalig für den Aufruf der Drucke bereitstellen
            WarenbegleitscheinArtikelPosition.Einheiten_ = new SortedList<string, string>();

            // Array mit Anhänger-Fehlertexten vorbereiten
            WarenbegleitscheinArtikelPosition.Warenanhänger_ = new SortedList<int, Druck_Warenanhänger>();

            #region Vorbereitungsschleife Positionen (klären welche Packstücke übernommen werden)

            // Kopien der Positionen mit Verweis in einer neuen Liste ablegen
            List<PositionWrapper> Liste = new List<PositionWrapper>();

            // Vorschleife zur Findung und Vorbereitung der relevanten Daten für den eigentlichen Druck
            // aus ListeSendungspositionen (Vorliegender Datensatz)
            foreach (Sendung3Position sendungsposition in ListeSendungsposition)
            {
                List<Sendung3Position> ListeParentTree = sendungsposition.ParentTree(true, true);

                // Suche nach bereits Bestehender Position. Relevant sind Lieferscheinpos (also die Level-1-Referenz d.h. LsNr + LsPosNr)
                // und die Chargennummer. d.h. jede Kombination aus Lsnr, LsPosNr und Chargennummer wird einmalig in dieser Kombination( LsNr + LsPosNr + Charge gilt als eindeutig) abgebildet
                // Bisherige Nachweise, die sich in der Summe darum aufaddiert haben, kommen nicht mehr im Sendungsdruck vor.

                List<int> ListeGleich = new List<int>();
                // The key is delivery note ID, follow-up position ID and batch number. ListeGleich
                // holds the matching indexes in ascending order.
                for (int i = 0; i < Liste.Count; i++)
                {
                    PositionWrapper pw = Liste[i];
                    if (pw.Position.LieferscheinID == sendungsposition.LieferscheinID && pw.Position.FolgebelegPositionID == sendungsposition.FolgebelegPositionID && pw.Position.ColChargennummer == sendungsposition.ColChargennummer)
                    {
                        ListeGleich.Add(i);
                    }
                }

                // neue Position (gibt es bisher noch nicht)
                if (ListeGleich.Count == 0)
                {
                    PositionWrapper pw = new PositionWrapper();
                    pw.Füllmenge = sendungsposition.Einzelmenge; // Einzelmenge = Summe der Menge in Packstücken
                    pw.GesamtMenge = sendungsposition.MengeInSendungPosition; // bis über alles hinweg
                    pw.Position = sendungsposition; // die aktuelle Zeile
                    pw.ParentTree = ListeParentTree;  // Vorgängerbäume hinzufügen
                    Liste.Add(pw);
                }
                // Wenn die Position schon existiert wird eine tiefere Ebene hinzugefügt und die Summen aufgerechnet und die Ausgangszelle muss ausgeblendet werden)
                // auch hier zuerst das Problem lösen im Baum zu schauen, wo die neue Position andockt.
                else
                {
                    // Anfang des Absterdndes finden (es ist nicht der direkte Vorgänger, da dort mal eine Ebene fehlen kann.
                    PositionWrapper aktPW = Liste[ListeGleich[ListeGleich.Count - 1]];
                    int ListeSuchpositionZuvor = ListeGleich[ListeGleich.Count - 1] + 1;
                    int TreeID = -1;
                    int aktuellesLevel = 0;

                    // Suche Lagerort des letzten Ebene, der mit einem Level im Tree vorkommt (als erstes solche finden, die innerhalb des bereits ausgegebenen Bereichs liegen)
                    // später korrigieren wir durch hinzunahme eines anderen Vorgängerbaumes der die Ausgangsposition besser modelliert

                    // anstatt GleicheListe den ListeGleich zu taken, da diese aufsteigend sortiert
                    for (int ilg = ListeGleich.Count - 1; ilg >= 0; ilg--)
                    {
                        bool found = false;
                        for (int i = ListeParentTree.Count - 1; i >= 0; i--)
                        {

                            foreach (Sendung3Position item in Liste[ListeGleich[ilg]].ParentTree)
                            {
                                if (item.ID == ListeParentTree[i].ID)
                                {
                                    aktPW = Liste[ListeGleich[ilg]];
                                    ListeSuchpositionZuvor = ListeGleich[ilg] + 1;
                                    TreeID = i;
                                    aktuellesLevel = ListeParentTree[i].Level;  // Bei 0 beginnt die 1. Ebene in der Baumstruktur
                                    found = true;
                                    break;
                                }
                            }
                            if (found)
                            {
                                break;
                            }
                        }

                        if (found)
                        {
                            break;
                        }
                    }

                    // rausstreichen aller Elemente, die in der Liste schon verbucht wurden (nach der Referenz TreeID)
                    for (int i = 0; i <= TreeID; i++)
                    {
                        ListeParentTree.RemoveAt(0);
                    }

                    // Den passenden Lagerorte der letzten Ebene in der Ladeeinheit finden
                    for (; ListeSuchpositionZuvor < Liste.Count; ListeSuchpositionZuvor++)
                    {
                        PositionWrapper item = Liste[ListeSuchpositionZuvor];
                        if (item.ParentTree.Count > 0 && item.ParentTree[0].Level >= aktuellesLevel)
                        {
                            break;
                        }
                    }


                    // Die neue Position an der richtigen Stelle einfügen kopiert die Summeninformationen und setzt einen Link auf den Vorgänger oder die Vorgängersumme
                    PositionWrapper pw = new PositionWrapper(aktPW);

                    if (aktPW != null)
                    {
                        aktPW.ShowLastRow = false;
                    }
                    // GesamtMenge accumulates across every merged position of the same key.
                    pw.GesamtMenge += sendungsposition.MengeInSendungPosition; // für Lager sindg ie gesamten drückenden Werte wichtig
                    pw.Position = sendungsposition;
                    pw.ParentTree = ListeParentTree;

                    // With no remaining levels, the position sits in the same package as the
                    // match. Its fill quantity is added to the match and the new entry shows 0, so
                    // the quantity is printed once.
                    if ((ListeParentTree.Count) == 0)
                    {
                        pw.Füllmenge = 0;
                        aktPW.Füllmenge += sendungsposition.Einzelmenge;
                    }
                    else
                    {
                        pw.Füllmenge = sendungsposition.Einzelmenge;
                    }

                    // Only the last entry of a group keeps its batch row. The entry just before
                    // the insertion point loses it, so the batch is printed after the final
                    // package of the group.
                    Liste[ListeSuchpositionZuvor - 1].ShowLastRow = false;
                    Liste.Insert(ListeSuchpositionZuvor, pw);
                }
            }
            #endregion


            #region Ausgabeschleife (Auflösung der Berechnungsschleife und Zeilengenerierung)

            // Hilfsarray mit summierten Packmittelmengen
            SortedList<int, int> HilfsPackmittelArray = new SortedList<int, int>();

            // Hauptschleife der Zusammenstellung der Positionen und zugehörigen Packstücke der Sendung (Kopflos)
            foreach (PositionWrapper aktPW in Liste)
            {
                WarenbegleitscheinArtikelPosition ap = new WarenbegleitscheinArtikelPosition(aktPW);
                /* Datenzeile hinzufügen */
                if (aktPW.ShowFirstRow)
                {
                    /* Datenzeile hinzufügen */
                    HeaderZeile = TabWarenbegleitscheinZeile.NewRow();
                    HeaderZeile[WarenbegleitscheinZeileID] = 1;
                    // Tag 0 is the article row, 1 a package row and 2 the batch row. The form
                    // layout selects sections by these values.
                    HeaderZeile[WarenbegleitscheinZeileTag] = 0;            // Zeile Artikelposition
                    HeaderZeile[LieferscheinNr] = ap.LsNr;

                    // Datum wird immer auf das Druckdatum der Sendung gesetzt
                    HeaderZeile[LieferscheinDatum] = Sendung.Übergabe.ToShortDateString();

                    HeaderZeile[Menge] = ap.Menge;
                    HeaderZeile[Einheit] = ap.Einheit_;
                    HeaderZeile[Bezeichnung] = ap.ArtBez;
                    HeaderZeile[BestellNr] = ap.BestNr;
                    HeaderZeile[SachnummerKunde] = ap.SachNrKunde;
                    HeaderZeile[SachnummerLieferant] = ap.SachNrLief;

                    HeaderZeile[LsPos] = "";
                    HeaderZeile[Packmittelbezeichnung] = "";  // PackmittelBezeichnung wird im unteren Teil korrekt angegeben für Zeile des Anhängers
                    HeaderZeile[MengePack] = "";
                    HeaderZeile[SachnummerPM] = "";
                    HeaderZeile[LabelkennzCode] = "";
                    HeaderZeile[Fuellmenge] = "";
                    HeaderZeile[PSN_von] = "";
                    HeaderZeile[PSN_Bis] = "";
                    HeaderZeile[Chargennummer] = "";

                    TabWarenbegleitscheinZeile.Rows.Add(HeaderZeile);
                }

                foreach (WarenbegleitscheinArtikelPositionZeile item in ap.Zeilen)
                {
                    /* Datenzeile hinzufügen */
                    HeaderZeile = TabWarenbegleitscheinZeile.NewRow();
                    HeaderZeile[WarenbegleitscheinZeileID] = 1;
                    HeaderZeile[WarenbegleitscheinZeileTag] = 1;  // Zeile Packstückposition
                    HeaderZeile[LieferscheinNr] = "";
                    HeaderZeile[LieferscheinDatum] = "";
                    HeaderZeile[Menge] = "";
                    HeaderZeile[Einheit] = "";
                    HeaderZeile[Bezeichnung] = "";
                    HeaderZeile[BestellNr] = "";
                    HeaderZeile[SachnummerKunde] = "";
                    HeaderZeile[SachnummerLieferant] = "";

                    // The delivery-note position is shown only on entries that also printed the
                    // article row.
                    HeaderZeile[LsPos] = aktPW.ShowFirstRow ? item.LsPos : "";
                    HeaderZeile[Packmittelbezeichnung] = item.Packmittel;

                    // Nach Überprüfung ob dieses Packmittel bereits in Schleifeniteration vorkam, wird die Packmittelmenge nur ein mal in einer Iteration ausgegeben. 
                    // da wir bereits mit der Gesamtgröße des Packmittels arbeiten um einen Überblick über z.B. RüGeHä-Schlaufen zu bekommen.
                    if (HilfsPackmittelArray.ContainsKey(item.posID))
                    {
                        HeaderZeile[MengePack] = "0";
                    }
                    else
                    {
                        HilfsPackmittelArray.Add(item.posID, 0);
                        HeaderZeile[MengePack] = item.MengePack;
                    }

                    HeaderZeile[SachnummerPM] = item.SachNrPM;
                    HeaderZeile[LabelkennzCode] = item.LabKennCode;
                    HeaderZeile[Fuellmenge] = item.Fuellmenge;
                    HeaderZeile[PSN_von] = item.PSNvon;
                    HeaderZeile[PSN_Bis] = item.PSNbis;
                    HeaderZeile[Chargennummer] = "";
                    TabWarenbegleitscheinZeile.Rows.Add(HeaderZeile);
                }

                // Sonderzeile: +++ Charge ausgeben +++
                if (aktPW.ShowLastRow)
                {
                    HeaderZeile = TabWarenbegleitscheinZeile.NewRow();
                    HeaderZeile[WarenbegleitscheinZeileID] = 1;
                    HeaderZeile[WarenbegleitscheinZeileTag] = 2;  // Zeile Charge
                    HeaderZeile[LieferscheinNr] = "";
                    HeaderZeile[LieferscheinDatum] = "";
                    HeaderZeile[Menge] = "";
                    HeaderZeile[Einheit] = "";
                    HeaderZeile[Bezeichnung] = "";
                    HeaderZeile[BestellNr] = "";
                    HeaderZeile[SachnummerKunde] = "";
                    HeaderZeile[SachnummerLieferant] = "";

                    HeaderZeile[LsPos] = "";
                    HeaderZeile[Packmittelbezeichnung] = "";
                    HeaderZeile[MengePack] = "";
                    HeaderZeile[SachnummerPM] = "";
                    HeaderZeile[LabelkennzCode] = "";
                    HeaderZeile[Fuellmenge] = "";
                    HeaderZeile[PSN_von] = "";
                    HeaderZeile[PSN_Bis] = "";
                    HeaderZeile[Chargennummer] = ap.Charge;
                    TabWarenbegleitscheinZeile.Rows.Add(HeaderZeile);
                }

            }

            #endregion

            ds.Tables.Add(TabWarenbegleitschein);
            ds.Tables.Add(TabWarenbegleitscheinZeile);

            // The DataSet is handed to the form engine as the Warenbegleitschein submask of the
            // shipment mask.
            return new PreviewForm(WindowsControlLibrary.Benutzerverwaltung.User.Current, ModulNummer.LogistikModul, Maske.Sendung, SubMaske.Warenbegleitschein, 0, true, null, -1, ds, 0, false, true);
        }
        #endregion
    }

}
