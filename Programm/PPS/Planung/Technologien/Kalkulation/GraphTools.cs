namespace PPS.Planung.Technologien.Kalkulation
{
    using global::System;
    using global::System.Collections;
    using global::System.Drawing;
    using global::System.Windows.Forms;
    using global::Daten;
    using global::Tools;
    using global::WindowsControlLibrary;
    using global::WaWi.Artikel.Lieferantenkatalog;
    using global::PPS.Planung.Technologien.PositionenUndCollections;
    using global::WindowsControlLibrary.SpecialControls.Einheiten;

    /// <summary>
    /// Graph erstellen über technologische Positionen und ihre Bedingungen
    /// erste Iteration: ohne zyklische Abhängigkeiten
    /// !!! AG + FL + Op  ---> OpTechPos + AG + (opt.)FL
    ///
    /// 1. Permutation: Aufbau: Über gesamt Technologie über TechnologiePositionen herlaufen, Graphen Array aufbauen
    /// 2. Permutation: Ende Zeiten in gesamten Graph einpflegen
    /// </summary>
    public class TechnologiePositionGraph
    {
        /// <summary>
        /// Each entry is a Node; its position in this list is the index that NextNode.index refers
        /// to, so entries must never be removed or reordered.
        /// </summary>
        private ArrayList AdjazenzArray;

        public TechnologiePositionGraph()
        {
            this.AdjazenzArray = new ArrayList();
        }

        /// <summary>
        /// Fügt einen neuen Knoten mit einer Technologieposition hinzu.
        /// </summary>
        /// <param name="MengeAGSoll"></param>
        /// <param name="Pos"></param>
        public void AddTechnologiePosition(
            decimal MengeAGSoll,
            TechnologiePosition Pos)
        {
            if (Pos == null) return;

            // The quantity is truncated to a whole number by the cast, e.g. 12.7 becomes 12. The
            // returned index is the new node's position, which successors refer to.
            int Index = this.AdjazenzArray.Add(new Node(Pos, (uint)MengeAGSoll));
            // wir starten bei 0
            if (Index > 0)
            {
                // Keine Bedingung:
                // Einfach in Reihenfolge erledigen.
                // (setzt voraus, dass initial erste Position in Adjazenz Array auch erste Operation / Technologieposition ist.)
                if (Pos.BedingungCollection == null || Pos.BedingungCollection.Count == 0)
                {
                    // Einbindung in vorherigen Node
                    Node PreviousNode = (Node)this.AdjazenzArray[this.AdjazenzArray.Count - 2];
                    // With no conditions the new node follows the node added just before it, and
                    // the value 100 means it starts only once that node has fully finished.
                    PreviousNode.AddAdjazentNode(Index, 100);
                }
                else // Bedingungen müssen abgearbeitet werden
                {
                    // Liste der Node durchsuchen nach bedingten Positionstypen mit vorhandenen ProzentualenBedingungen
                    foreach (BedingungPosition Bedingung in Pos.BedingungCollection)
                    {
                        // alle Listenelemente anschauen, die mit der Bedingung übereinstimmen
                        int Source = GetNode(this.AdjazenzArray, Bedingung.PositionID);

                        // Suchknoten gefunden und richtige Prioritaet (fertige Positions vor Bedingungsposition)
                        if (Source > -1 && Source < Index)
                        {
                            // Only conditions pointing at a node added earlier become edges, so
                            // every edge points forward and the traversal below cannot loop. A
                            // condition naming an unknown or later position is silently ignored.
                            Node SourceNode = (Node)this.AdjazenzArray[Source];

                            // Bedingung Gleichzeitig, zusätzlicher Bedingungswert steht nicht zur Verfügung.
                            float NextNodeBedWert = 100.0f;
                            // Gleichzeitig maps to 0, which the traversal treats as "start
                            // together with the source". Any condition type not handled here keeps
                            // the value 100.
                            if (Bedingung.BedingungsTyp == BedingungsTyp.Gleichzeitig)
                            {
                                NextNodeBedWert = 0;
                            }
                            else if (Bedingung.BedingungsTyp == BedingungsTyp.ProzentFertig)
                            {
                                NextNodeBedWert = (float)Bedingung.BedingungswertProzent;
                            }

                            // A position with several conditions gets several incoming edges. The
                            // traversal then visits and times it once per edge, and the last visit
                            // decides its Start and Ende.
                            SourceNode.AddAdjazentNode(Index, NextNodeBedWert);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hinumultiplizieren von Zeitaufwänden über Knoten im Graph
        /// </summary>
        public uint CalcDurationInSeconds()
        {
            // An empty graph yields 0. Otherwise the first node added is taken as the only root,
            // so nodes reachable from no edge are never timed.
            if ( this.AdjazenzArray.Count > 0)
            {
                Node StartNode = (Node)this.AdjazenzArray[0];
                return CalcDurationInSeconds(StartNode, 0, 0);
            }

            return 0;
        }

        /// <summary>
        /// Returns the time from this node's start to the end of the longest chain below it.
        /// Recursion depth equals the longest path length.
        /// </summary>
        private uint CalcDurationInSeconds(Node Node, uint Start_in_seconds, uint Prev_duration_in_seconds)
        {
            if (Node == null) return 0;

            uint Duration = 0; // Zeit einer Operation (Start- bis zum Ende)
            // For a foreign-service position CalcForeignDuration currently always yields 0.
            if (Node.techPos.CanFremdleistung)
            {
                Duration = CalcForeignDuration(Node.techPos);
            }
            else // Eigenleistung
            {

                // Uses the set-up time plus quantity times the per-piece time, all in the unit
                // with ID 11.
                Duration = CalcDuration(Node.MengeAGSoll, Node.techPos.Arbeitsgang.Eigenleistung.Zeitobjekt);
            }

            // vom letzen Operation/Technologisch Position zum Node
            if (Duration <= Prev_duration_in_seconds)
            {
                // Zeiteinheiten werden nicht in der Datenbank gehalten,
                // Bezug auf Stueck
                Zeitobjekt ZO = Node.techPos.Arbeitsgang.Eigenleistung.Zeitobjekt;
                // Passing null drops the set-up time, so this is the time for one piece. It is
                // added to the predecessor's remaining time, so a successor never finishes before
                // its predecessor, e.g. 300 remaining plus 20 per piece gives 320.
                uint bearbZeit = ZO == null ? 0 : CalcDuration(1, null, ZO.TMP, ZO.TWP, ZO.TQ, ZO.TT);
                Duration = Prev_duration_in_seconds + bearbZeit;
            }

            Node.Start = Start_in_seconds;
            Node.Ende = Start_in_seconds + Duration; // hierhin kommt man zu einer bestimmten Zeiteinheit vom Start her
            uint maxDuration = Duration; // result

            foreach (NextNode nextNode in Node.nextNodes)
            {
                uint NextOperationOffset = 0; // Es wird momentan World-Wide von 0 begonnen zu zählen.
                // A value of 0 (simultaneous) leaves the offset at 0, so the successor starts
                // together with this node.
                if (nextNode.bedwert != 0)
                {
                    // Prozentuale Dauer bei ProzentFertig Bedingung:
                    // Menge auktuelle Op*Bedingungsbedwert/100, Ganzzahlig abgeschnittener Wert
                    uint MengeUebergang = (uint)Math.Floor(Node.MengeAGSoll * nextNode.bedwert / 100);
                    // The quantity can be 0 when the quantity times the percentage is under 100.
                    // The successor then waits for the whole duration instead.
                    if (MengeUebergang > 0)
                    {
                        NextOperationOffset = CalcDuration(MengeUebergang, Node.techPos.Arbeitsgang.Eigenleistung.Zeitobjekt);
                    }
                    else
                    {
                        // auf die nächste kommt so viel wie noch an dieser Position gearbeitet wird
                        NextOperationOffset = Duration;
                    }
                }

                // basis plus Zeitversatz
                uint Current_time_offset = Start_in_seconds + NextOperationOffset;

                // The last argument is the time this node still runs after the successor starts.
                // The remaining time is taken as 0 if the offset exceeds Duration, which can happen
                // because the offset includes the set-up time while Duration may be the adjusted
                // value.
                uint Nextduration = CalcDurationInSeconds((Node)this.AdjazenzArray[nextNode.index], Current_time_offset, nextNode.bedwert != 0 && Duration > NextOperationOffset ? Duration - NextOperationOffset : 0);

                // Total span is the successor's span plus its start offset, and the longest branch
                // wins.
                if (((Nextduration + (NextOperationOffset))) > maxDuration)
                {
                    maxDuration = Nextduration + (NextOperationOffset);
                }
            }

            return maxDuration;
        }

        /// <summary>
        /// this.menge * ZeitObjekt
        /// </summary>
        /// <param name="Menge"></param>
        /// <param name="ZO"></param>
        /// <returns></returns>
        private static uint CalcDuration(uint Menge, Zeitobjekt ZO)
        {
            if (ZO == null) return 0;
            return CalcDuration(Menge, ZO.TS, ZO.TMP, ZO.TWP, ZO.TQ, ZO.TT);
        }


        /// <summary>
        /// Machine time takes precedence, so wage time counts only when no machine time is given.
        /// TA is added once and is not multiplied by the quantity. The result is converted to unit
        /// 11 and truncated to a whole number by the cast.
        /// </summary>
        private static uint CalcDuration(uint Menge, WertEinheit TA, WertEinheit TSMasch, WertEinheit TSLohn, WertEinheit Wartezeit, WertEinheit Transportzeit)
        {
            // Basis in Sekunden
            WertEinheit minTS = new WertEinheit(0.0m, EinheitenTabelle.GetEinheitByID(11));
            // Summe der Stückzeiten Maschinenlohn/Material/Menschenlohn + Wartezeit + Transport
            if (TSMasch != null)
            {
                minTS = minTS + TSMasch;
            }
            else if( TSLohn != null)
            {
                minTS = minTS + TSLohn;
            }
            if (Wartezeit != null)
            {
                minTS = minTS + Wartezeit;
            }
            if (Transportzeit != null)
            {
                minTS = minTS + Transportzeit;
            }

            WertEinheit sumTS = Menge * minTS;

            if (TA != null)
            {
                sumTS = sumTS + TA;
            }

            sumTS.ConvertTo(EinheitenTabelle.GetEinheitByID(11));
            return (uint)sumTS.Wert;
        }


        private static uint CalcForeignDuration(TechnologiePosition Pos)
        {
            uint Min = 0;

            // Der direkte Bezug (ein AG, eine Fremdleistung) wird wieder in den Plan aufgehoben.
            // aber zentrale Fremdleistungsabwicklung mit einmaligen Zuschlägen und Preisen. 
            // momentan noch nicht in der Baumstruktur implelemtiert (Fremdleistungsliste)

            return Min;
        }

        /// <summary>
        /// Suche nach Knoten mit gegebener Technologieposition (als eine Art Table Scan in Knotenliste)
        /// </summary>
        /// <param name="AdjazenzArray"></param>
        /// <param name="TechnologiePositionID"></param>
        /// <returns></returns>
        private static int GetNode(ArrayList AdjazenzArray, int TechnologiePositionID)
        {
            for (int i = 0; i < AdjazenzArray.Count; i++)
            {
                // This is a linear scan, and the first match wins if a position ID was added
                // twice.
                if (((Node)AdjazenzArray[i]).techPos.ID == TechnologiePositionID)
                {
                    return i;
                }
            }

            return -1; // nicht gefunden
        }
        #region innere Node-Klasse

        private struct NextNode
        {
            public int index;
            public float bedwert;
            public NextNode(int Index, float BedWert)
            {
                index = Index;
                bedwert = BedWert;
            }
        }


        private class Node
        {
            public readonly TechnologiePosition techPos; // Technologische Position
            public ArrayList nextNodes; // Nachnodes
            public uint Ende;   // Menge * stk in Sekunden
            public readonly uint MengeAGSoll;
            public uint Start;

            public Node(TechnologiePosition Pos, uint MengeAGSoll)
            {
                this.MengeAGSoll = MengeAGSoll;
                this.Start = 0;
                this.Ende = 0;
                this.techPos = Pos;
                this.nextNodes = new ArrayList();
            }

            public Node(uint start, uint ende, TechnologiePosition Pos, uint MengeAGSoll)
            {
                this.MengeAGSoll = MengeAGSoll;
                this.Start = start;
                this.Ende = ende;
                this.techPos = Pos;
                this.nextNodes = new ArrayList();
            }

            /// <summary>
            /// Fügt einen nachfolgenden Knoten hinzu.
            /// </summary>
            /// <param name="Index"></param>
            /// <param name="Bedwert"></param>
            /// <returns></returns>
            public int AddAdjazentNode(int Index, float Bedwert)
            {
                return this.nextNodes.Add(new NextNode(Index, Bedwert));
            }
        }
        #endregion
    }

    #region KalkulationCache
    /// <summary>
    /// Kalkulations- und angebotsspezifischer Cache, insbesondere für Lieferanten- und Mengenstaffeln
    /// </summary>
    public class KalkulationLieferantenCache
    {
        internal System.Collections.Generic.List<Lieferantenkatalog[]> LieferantenkatalogArray;
        internal System.Collections.Generic.List<int> NichtexistendeKatalogartikelArray;
        internal int ArtikelID;
        internal Lieferantenkatalog[] AlleKatalogArtikel;
        /// <summary>
        /// This static state is shared by all calculations until ClearCache is called. There is no
        /// locking, so it should only be used from one thread.
        /// </summary>
        static System.Collections.Generic.List<KalkulationLieferantenCache> cache;
        static System.Collections.Generic.Dictionary<int, WertEinheit> lieferzeiten;

        KalkulationLieferantenCache(int ArtikelID)
        {
            this.ArtikelID = ArtikelID;
            LieferantenkatalogArray = new System.Collections.Generic.List<Lieferantenkatalog[]>();
            NichtexistendeKatalogartikelArray = new System.Collections.Generic.List<int>();
            AlleKatalogArtikel = null;
        }

        Lieferantenkatalog[] Katalogartikel
        {
            get
            {
                if (AlleKatalogArtikel == null)
                {
                    // The catalogue is loaded lazily once per article; a null result is reloaded
                    // on every access.
                    AlleKatalogArtikel = Lieferantenkatalog.KatalogartikelFürArtikelLaden(ArtikelID);
                }
                return AlleKatalogArtikel;
            }
        }

        public static void ClearCache()
        {
            cache = null;
            lieferzeiten = null;
        }

        public static Lieferantenkatalog[] GetLieferantenkatalog(int ArtikelID)
        {
            return GetLieferantenkatalogCacheByArtikelID(ArtikelID).Katalogartikel;
        }

        public static Lieferantenkatalog[] GetLieferantenkatalog(int ArtikelID, int LieferantID)
        {
            if (ArtikelID == 0)
            {
                // Article ID 0 is mapped to 1, which GetLieferantenkatalogCacheByArtikelID also
                // does.
                ArtikelID = 1;
            }

            KalkulationLieferantenCache c = GetLieferantenkatalogCacheByArtikelID(ArtikelID);
            foreach (int Lid in c.NichtexistendeKatalogartikelArray)
            {
                if (Lid == LieferantID)
                {
                    // A supplier already known to have no entries returns an empty array without a
                    // new load.
                    return new Lieferantenkatalog[0]; // nicht existent
                }
            }

            // gibt es bereits
            foreach (Lieferantenkatalog[] Liefs in c.LieferantenkatalogArray)
            {
                // This compares the first entry's supplier with the supplier ID, and relies on the
                // list only ever holding non-empty arrays.
                if (Liefs[0].LieferantenID == LieferantID)
                {
                    return Liefs;
                }
            }

            // noch nicht im Cache, also Nachladen
            Lieferantenkatalog[] newLiefs = Lieferantenkatalog.KatalogartikelFürArtikelLaden(ArtikelID, LieferantID);

            if (newLiefs.Length == 0)
            {
                // A negative result is remembered, so the same supplier is not queried again until
                // the cache is cleared.
                c.NichtexistendeKatalogartikelArray.Add(LieferantID);
                return new Lieferantenkatalog[0];
            }

            c.LieferantenkatalogArray.Add(newLiefs);
            return newLiefs;
        }

        public static Lieferantenkatalog GetLieferantenkatalog(int ArtikelID, int LieferantenID, int KatalogartikelID)
        {
            foreach (Lieferantenkatalog l in GetLieferantenkatalog(ArtikelID, LieferantenID))
            {
                if (l.ID == KatalogartikelID)
                {
                    return l;
                }
            }

            return null;
        }

        static KalkulationLieferantenCache GetLieferantenkatalogCacheByArtikelID(int ArtikelID)
        {
            if (ArtikelID == 0)
            {
                ArtikelID = 1;
            }

            if (cache == null)
            {
                cache = new System.Collections.Generic.List<KalkulationLieferantenCache>();
            }

            foreach (KalkulationLieferantenCache c in cache)
            {
                if (c.ArtikelID == ArtikelID)
                {
                    return c;
                }
            }

            KalkulationLieferantenCache newc = new KalkulationLieferantenCache(ArtikelID);
            cache.Add(newc);
            return newc;
        }

        public static WertEinheit GetLieferzeit(int KatalogartikelID)
        {
            if (lieferzeiten == null)
            {
                lieferzeiten = new System.Collections.Generic.Dictionary<int, WertEinheit>();
            }

            // The first value loaded for an ID, including null, is kept until ClearCache is
            // called.
            if (lieferzeiten.ContainsKey(KatalogartikelID))
            {
                return lieferzeiten[KatalogartikelID];
            }

            WertEinheit Wert = Lieferantenkatalog.GetLieferzeit(KatalogartikelID, true);
            lieferzeiten.Add(KatalogartikelID, Wert);
            return Wert;
        }
    }
    #endregion
}
