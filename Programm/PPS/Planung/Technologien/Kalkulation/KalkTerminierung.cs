using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using DatabaseLibrary;
using System.Security.Permissions;
using Tools;

using WindowsControlLibrary;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Misc;

using PPS.Planung.Technologien;
using PPS.Fertigungsaufträge;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;

namespace PPS.Planung.Technologien.Kalkulation {
    public class KalkTerminierung {

        /// <summary>
        /// Unit ID used for every conversion to minutes in this class.
        /// </summary>
        private const ushort EinheitIdMinuten = 12;

        /// <summary>
        /// Cache keyed by TechPosID alone. The technology and the HauptauftragZuerst flag are not
        /// part of the key.
        /// </summary>
        private Dictionary<int, int?> cache_AgGrundlagenIDs = new Dictionary<int, int?>();
        /// <summary>
        /// Keyed by the UA technology ID. Null values are cached on purpose, to record that no
        /// basis exists.
        /// </summary>
        private Dictionary<int, int?> cache_BgGrundlagenIDs = new Dictionary<int, int?>();
        private Dictionary<int, int> cache_MatBgDauerInMin = new Dictionary<int, int>();
        private Dictionary<int, WertEinheit> cache_FlDauer = new Dictionary<int, WertEinheit>();

        /// <summary>
        /// Ermittelt die ID des position.AG_Kalkulationsgrundlagen (ID des Hauptauftrags dieses Projektauftrags)
        /// </summary>
        /// <param name="TechnologieID"></param>
        /// <param name="TechPosID"></param>
        /// <param name="HauptauftragZuerst">true: Der Hauptauftrag (so vorhanden) hat Vorrang, das Ergebnis entspricht dem Feld position.AG_Kalkulationsgrundlagen
        /// However, wenn nichts im Hauptauftrag vorhanden ist, wird nach weiteren AGs gesucht (true)
        /// false: Zeige zuerst den dirket darüber liegenden Projektauftrag und dann weiter hoch (false)</param>
        /// <returns></returns>
        public Nullable<int> GetAgGrundlagenID(int TechnologieID, int TechPosID, bool HauptauftragZuerst) {
            int? result;
            if (cache_AgGrundlagenIDs.TryGetValue(TechPosID, out result))
                return result;

            // Alle gefundenen übergeordneten Kalkulationen, die von der aktuellen Kalkulation aus gesehen "höher" liegen und einen Projektauftrag besitzen (= Kalkulationsid != null)
            ArrayList vorhandeneAuftragsAGs = new ArrayList();

            // Eine Liste aller für die Ermittlung der Kalkulation betroffenen Positionen
            ArrayList gefundeneKalkulationsGraph = new ArrayList();

            // Zuerst im Finalartikel direkt auftragsspezifisch suchen
            int? bgGrundlagenID;
            // Only a BG basis that a previous GetBgGrundlagenID call put in the cache is used
            // here. A cached null means that technology has no basis, and the method returns null
            // without searching the hierarchy.
            if (cache_BgGrundlagenIDs.TryGetValue(TechnologieID, out bgGrundlagenID)) {
                if (!bgGrundlagenID.HasValue)
                    return null;

                // Ist ein Finalartikel, der darüber liegende offene Auftrag ist die AG
                using (IDataReaderEx ddr = DbConnection.Current.getResultReaderEx("SELECT kalkaggrundlagenid FROM kalkaggrundlagen WHERE kalkbggrundlagenid = " + bgGrundlagenID.ToString() + " AND techposid = " + TechPosID.ToString())) {
                    // If no AG basis exists for this BG basis and position, the method does not
                    // return here but goes on to the hierarchy search.
                    if (ddr.Read()) {
                        int outputID = ddr.GetInt32("kalkaggrundlagenid");
                        this.cache_AgGrundlagenIDs.Add(TechPosID, outputID);
                        return outputID;
                    }
                }
            }

            // Zuerst mal einlesen, was so insgesamt alles die relevantesten Parent-Informationen bereit hält
            using (IDataReaderEx ddr = DbConnection.Current.getResultReaderEx("SELECT a.kalkaggrundlagenid, k.kalkulationsid, ap.kalkaggrundlagenid AS parentid FROM kalkaggrundlagen a LEFT JOIN kalkulation k ON k.kalkulationsid = a.kalkulationid AND k.baktuell = 1 LEFT JOIN kalkbggrundlagen b ON b.kalkbggrundlagenid = a.kalkbggrundlagenid LEFT JOIN kalkaggrundlagen ap ON b.kalkaggrundlagenid = ap.kalkaggrundlagenid WHERE a.techposid = " + TechPosID.ToString())) {
                while (ddr.Read()) {
                    if (!ddr.IsDBNull("kalkulationsid")) {
                        // Alles gefunden, was ein Projektauftrag ist, interessant ist, dass hier auch der Fall auftritt, dass der Projektauftrag direkt in der aktuellen Kalkulation ist
                        int aktID = ddr.GetInt32("kalkaggrundlagenid");
                        vorhandeneAuftragsAGs.Add(aktID);

                        // In the "closest first" mode the first hit is cached and returned. The
                        // cache is keyed only by TechPosID, so a later call with the other flag
                        // value gets this same answer.
                        if (!HauptauftragZuerst) {
                            // Zweiter Fall, wir haben was gefunden, wir wollen aber auf jeden Fall den dirketesten finden, also gleich abbrechen
                            this.cache_AgGrundlagenIDs.Add(TechPosID, aktID);
                            return aktID;
                        }
                    }
                    if (!ddr.IsDBNull("parentid")) {
                        // Alle Hierarchy-Information
                        ArrayList elem = new ArrayList();
                        elem.Add(ddr.GetInt32("parentid"));
                        elem.Add(ddr.GetInt32("kalkaggrundlagenid"));
                        gefundeneKalkulationsGraph.Add(elem);
                    }
                }

                // Each graph entry is [parentid, ..., kalkaggrundlagenid]: the head is the next
                // ancestor to look up, the last element stays the starting node. Sorting by the
                // head lets the merge below walk the list and the ordered query result in one
                // pass.
                gefundeneKalkulationsGraph.Sort(new ArrayListComparerFirstElementAsc());
            }

            // Hier die sogenannte Hierarchy-Suche
            // KISS: Bis zu 50 Ebenen in die Tiefe suchen, jeder Durchgang sollte -hoffentlich- wenigstens eine Ebene höher suchen
            for (int level=0; level<50 && gefundeneKalkulationsGraph.Count > 0; level++) {
                // Alle IDs mit Komma trennen
                ArrayList firstNode = (ArrayList)gefundeneKalkulationsGraph[0];
                string s = ((int)firstNode[0]).ToString();
                for (int i = 1; i < gefundeneKalkulationsGraph.Count; i++) {
                    firstNode = (ArrayList)gefundeneKalkulationsGraph[i];
                    s += "," + ((int)firstNode[0]).ToString();
                }

                // Um die Sache etwas zu beschleunigen merken wir uns, wo wir das letzte Element gefunden haben, weiter höher wird es auch so sein
                int currentIndex = 0;   
                using (IDataReaderEx ddr = DbConnection.Current.getResultReaderEx("SELECT a.kalkaggrundlagenid, k.kalkulationsid, ap.kalkaggrundlagenid AS parentid " +
                    "FROM kalkaggrundlagen a " +
                    "LEFT JOIN kalkulation k ON k.kalkulationsid = a.kalkulationid AND k.baktuell = 1 " +
                    "LEFT JOIN kalkbggrundlagen b ON b.kalkbggrundlagenid = a.kalkbggrundlagenid LEFT JOIN kalkaggrundlagen ap ON b.kalkaggrundlagenid = ap.kalkaggrundlagenid " +
                    // Unsere bislang bekannten Kalkulationsgrundlagen werden alle erwischt, etwaige neue Graph-Einträge dann zuvorderst
                    "WHERE a.kalkaggrundlagenid IN (" + s + ") " +
                    "ORDER BY a.kalkaggrundlagenid"))
                    while (ddr.Read()) {
                        int currentId = ddr.GetInt32("kalkaggrundlagenid");

                        // Weiterschieben in gefundeneKalkulationsGraph, solange wir noch nicht fertig sind 
                        // und für die aktuelle ID kein Eintrag im Graph vorliegt
                        firstNode = (ArrayList)gefundeneKalkulationsGraph[currentIndex];
                        // Merge step: both the query rows and the graph are ordered by the head
                        // ID, so the index only moves forward. It stops at the last entry, so an
                        // ID with no matching head falls through the equality check below.
                        while((int)firstNode[0] < currentId && currentIndex < gefundeneKalkulationsGraph.Count - 1)
                            firstNode = (ArrayList)gefundeneKalkulationsGraph[++currentIndex];

                        if ((int)firstNode[0] == currentId) {
                            if (!ddr.IsDBNull("kalkulationsid")) {
                                // The last element is taken instead of the row's own ID because it
                                // identifies the starting node of this chain, not the ancestor
                                // just reached.
                                int _id = (int)firstNode[firstNode.Count - 1];  // Die ID des Auftrags ist das letzte Element in der ArrayList
                                vorhandeneAuftragsAGs.Add(_id);
                                if (!HauptauftragZuerst) {

                                    // Zweiter Fall, wir haben was gefunden, wir wollen aber auf jeden Fall den dirketesten finden, also gleich abbrechen
                                    this.cache_AgGrundlagenIDs.Add(TechPosID, _id);
                                    return _id;
                                }
                            }

                            // Weitere Parents in Queue legen
                            if (!ddr.IsDBNull("parentid")) {
                                // Inserting at index 0 makes the new parent the head for the next
                                // level and lengthens the entry by one.
                                firstNode.Insert(0, ddr.GetInt32("parentid"));
                            }
                        }
                    }

                // Einträge entfernen, die in diesem Durchgang keinen weiteren Parent bekommen haben
                for (int i = gefundeneKalkulationsGraph.Count - 1; i >= 0; i--) {
                    // An entry starts with two elements and gains one per level that finds a
                    // parent. After level 0 a surviving entry has at least 3, after level n at
                    // least n+3. Shorter entries reached a top without a parent and are dropped.
                    if (((ArrayList)gefundeneKalkulationsGraph[i]).Count < (level + 3))
                        gefundeneKalkulationsGraph.RemoveAt(i);
                }

                gefundeneKalkulationsGraph.Sort(new ArrayListComparerFirstElementAsc());
            }

            // With HauptauftragZuerst set, every match was collected and the last one added is the
            // one found highest up the hierarchy. An empty list caches null, so later calls skip
            // the queries entirely.
            this.cache_AgGrundlagenIDs.Add(TechPosID, vorhandeneAuftragsAGs.Count > 0 ? (int?)vorhandeneAuftragsAGs[vorhandeneAuftragsAGs.Count - 1] : null);
            return vorhandeneAuftragsAGs.Count > 0 ? (int?)vorhandeneAuftragsAGs[vorhandeneAuftragsAGs.Count - 1] : null;
        }

        /// <summary>
        /// Ermittelt die ID der Kalkulationsgrundlagen.BgGrundlagen
        /// </summary>
        /// <param name="agGrundlagenID"></param>
        /// <param name="uaTechnologieID"></param>
        /// <returns></returns>
        public Nullable<int> GetBgGrundlagenID(Nullable<int> agGrundlagenID, int uaTechnologieID) {
            int? bgGrundlagenID;
            // The cache is checked before agGrundlagenID is tested. A technology that was resolved
            // once returns its cached value even if a different AG basis is passed later.
            if (cache_BgGrundlagenIDs.TryGetValue(uaTechnologieID, out bgGrundlagenID))
                return bgGrundlagenID;

            if (!agGrundlagenID.HasValue) return null;

            bgGrundlagenID = null;

            // IDs of zero or less skip the query, yet null is still cached for this technology.
            if (agGrundlagenID > 0 && uaTechnologieID > 0) {
                using (IDataReaderEx ddr = DbConnection.Current.getResultReaderEx("SELECT g.kalkbggrundlagenid FROM kalkbggrundlagen g JOIN techposmatzuordnung tpmz ON tpmz.techposmatzuordnungid = g.techposmatzuordnungid WHERE tpmz.technologieid = " + uaTechnologieID.ToString() + " AND kalkaggrundlagenid = " + agGrundlagenID.ToString())) {
                    if (ddr.Read()) {
                        bgGrundlagenID = ddr.GetInt32("kalkbggrundlagenid");
                    }
                }
            }

            cache_BgGrundlagenIDs.Add(uaTechnologieID, bgGrundlagenID);
            return bgGrundlagenID;
        }


        /// <summary>
        /// Kalkulationswert für Einkauf mit WertEinheit aus DB holen mit Default auf Position. Ohne Kalkulationswert gilt die Vorlaufzeit der Fremdleistungsposition des Fertigungsauftrags.
        /// </summary>
        /// <param name="agGrundlagenID"></param>
        /// <param name="FapGetter"></param>
        /// <returns></returns>
        public WertEinheit GetFlDauer(Nullable<int> agGrundlagenID, Func<FertigungsauftragPosition> FapGetter) {
            WertEinheit result;
            // Without an AG basis nothing is cached, and FapGetter is evaluated on every call.
            if (agGrundlagenID.HasValue && cache_FlDauer.TryGetValue(agGrundlagenID.Value, out result))
                return result;

            WertEinheit vorlaufzeit = null;
            if (agGrundlagenID.HasValue) {
                using (IDataReaderEx ddr = DbConnection.Current.getResultReaderEx("SELECT e.lieferzeit, e.lieferzeitwe, e.fpek, e.alieferant FROM kalkflgrundlagen f JOIN kalkekp e ON e.kalkflgrundlagenid = f.kalkflgrundlagenid WHERE f.kalkaggrundlagenid = " + agGrundlagenID.ToString()))
                    if (ddr.Read()) {
                        vorlaufzeit = WE.GetWertEinheit(ddr, "lieferzeit");
                    }
            }
            if (vorlaufzeit == null) {
                // FapGetter is called only when no confirmed purchasing value exists, so loading
                // the production order position happens only when it is needed.
                vorlaufzeit = FapGetter().TechPosition.FLTechPos.Vorlaufzeit;
            }

            if (agGrundlagenID.HasValue)
                cache_FlDauer.Add(agGrundlagenID.Value, vorlaufzeit);

            return vorlaufzeit;
        }


        public int GetMatBgDauerInMin(int agGrundlagenID, MatZuordnungBase matBg, decimal benötigtVKE) {
            //  BENÖTIGTE VKE == 0 ist der Fall, dass über Plan/Prod Rechnung abgestückt wird
            // KISS: Bei 0 ergibt sich sowieso nichts neues. Daher ohne Vorlaufzeit
            if (benötigtVKE <= 0.0m)
                return 0;

            int lieferZeitMin;
            // Cached per MatZuOrdnungID. Quantity and AG basis are not part of the key, so the
            // first computed value wins until ResetMatBgDauerCache is called.
            if (this.cache_MatBgDauerInMin.TryGetValue(matBg.MatZuOrdnungID, out lieferZeitMin))
                return lieferZeitMin;

            if (agGrundlagenID > 0) {
                // Wenn der Materialplan bestätigt wurde haben wir einen Wert
                string strSelect0;
                // Material positions read purchasing data through the material basis. Every other
                // kind of assignment reads it through the BG basis of the same AG basis.
                strSelect0 = matBg is MaterialPosition ? "SELECT e.lieferzeit, e.lieferzeitwe FROM kalkmatgrundlagen m JOIN kalkekp e ON e.kalkmatgrundlagenid = m.kalkmatgrundlagenid WHERE m.kalkaggrundlagenid = " + agGrundlagenID.ToString(): "SELECT e.lieferzeit, e.lieferzeitwe FROM kalkbggrundlagen b JOIN kalkekp e ON e.kalkbggundlagenid = b.kalkbggrundlagenid WHERE b.kalkaggrundlagenid = " + agGrundlagenID.ToString();

                using (IDataReaderEx ddr = DbConnection.Current.getResultReaderEx(strSelect0)) {
                    if (ddr.Read()) {
                        WertEinheit we = WE.GetWertEinheit(ddr, "lieferzeit");
                        // A zero or missing confirmed delivery time counts as absent, and the
                        // lookup falls back to the price tiers.
                        if (we != null && we.Wert > 0) {
                            lieferZeitMin = (int)we.Convert(EinheitenTabelle.GetEinheitByID(EinheitIdMinuten)).Wert;
                            cache_MatBgDauerInMin.Add(matBg.MatZuOrdnungID, lieferZeitMin);
                            return lieferZeitMin;
                            
                        }
                    }
                }
            }


            // Aus den Eigenschaften versuchen wir eine Vorlaufzeit zu entnehmen
            WaWi.Artikel.Artikelstamm.Variante mzVar = null;

            // Externe Artikel #1: Hier holen wir die Information aus der DB ggf. mit Berücksichtung der Rabattstaffel

            var posA = matBg as MaterialPosition;
            if (posA != null) {
                // 1st directly get direct artikel data
                mzVar = posA.Artikel;
                // Lieferzeit aus den Einkaufsstaffelpreisen des Lieferanten
                var artikelRabs = WaWi.Artikel.Rabatte.RabattCollection.EinkaufArtikelStaffelpreise(mzVar, benötigtVKE, false, posA.LieferantID);

                // The supplier-specific tiers for this quantity are tried first. A result of 0
                // means no tier carries a usable delivery time.
                lieferZeitMin = GetKürzesteLieferzeit(artikelRabs);
                if (lieferZeitMin > 0) {
                    this.cache_MatBgDauerInMin.Add(matBg.MatZuOrdnungID, lieferZeitMin);
                    return lieferZeitMin;
                }

                // Direktartikel haben keine Vorlaufzeit, da sie sowieso immer an Lager vorhanden sind
                if (posA.IsDirektArtikel) {
                    this.cache_MatBgDauerInMin.Add(matBg.MatZuOrdnungID, 0);
                    return 0;
                }
            }
            else {
                var posB = matBg as BaugruppenPosition;
                if (posB != null) {
                    mzVar = posB.Technologie.BasisArtikel.DefaultVariante;
                }
            }

            // ***************************************
            // In den Standard-Staffelpreisen des Artikels nach einer Lieferzeit suchen
            // ***************************************

            var artikelRabsLZ = WaWi.Artikel.Rabatte.RabattCollection.EinkaufArtikelStaffelpreise(mzVar, benötigtVKE, false);
            lieferZeitMin = GetKürzesteLieferzeit(artikelRabsLZ);
            if (lieferZeitMin > 0) {
                this.cache_MatBgDauerInMin.Add(matBg.MatZuOrdnungID, lieferZeitMin);
                return lieferZeitMin;
            }

            // Interne Artikel (alle anderen).
            // Für uns interessant ist int VORLAUFBESTELLUNG

            WertEinheit vorlaufzeit = mzVar.VorlaufBestellung;
            if (vorlaufzeit != null) {

                new WertEinheit(vorlaufzeit);
                // This call converts the article's own VorlaufBestellung object to minutes in
                // place.
                vorlaufzeit.ConvertTo(EinheitenTabelle.GetEinheitByID(EinheitIdMinuten));

                lieferZeitMin = (int)vorlaufzeit.Wert;
            }
            
            // Wert im Cache wegschreiben
            this.cache_MatBgDauerInMin.Add(matBg.MatZuOrdnungID, lieferZeitMin);
            return lieferZeitMin;
        }

        /// <summary>
        /// Only the material/assembly duration cache is cleared. The AG, BG and outsourced-work
        /// caches stay for the lifetime of the instance.
        /// </summary>
        public void ResetMatBgDauerCache() {
            cache_MatBgDauerInMin.Clear();
        }

        private int GetKürzesteLieferzeit(WaWi.Artikel.Rabatte.RabattCollection rcol) {
            int lieferZeitMin = 0;
            foreach (var r in rcol.Rabatte) {
                if (r.Lieferzeit != null && r.Lieferzeit.Wert > 0) {
                    // The tier's Lieferzeit object is converted to minutes in place before it is
                    // compared.
                    r.Lieferzeit.ConvertTo(WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(EinheitIdMinuten));
                    // Keeps the shortest positive delivery time. Zero doubles as "nothing found
                    // yet", so the first positive tier always wins. For example, tiers of 2 days
                    // and 3 days give 2880 minutes.
                    if (r.Lieferzeit.Wert < lieferZeitMin || lieferZeitMin == 0) {
                        lieferZeitMin = (int)r.Lieferzeit.Wert;
                    }
                }
            }

            return lieferZeitMin;
        }

        /// <summary>
        /// Orders graph entries by their head element, the next parent ID to query. Every entry
        /// must be a non-empty ArrayList of ints.
        /// </summary>
        private class ArrayListComparerFirstElementAsc : IComparer {
            public int Compare(object x, object y) {
                ArrayList listX = x as ArrayList;
                ArrayList listY = y as ArrayList;
                if ((int)listX[0] < (int)listY[0])
                    return -1;
                if ((int)listX[0] > (int)listY[0])
                    return 1;
                return 0;
            }
        }
    }
}
