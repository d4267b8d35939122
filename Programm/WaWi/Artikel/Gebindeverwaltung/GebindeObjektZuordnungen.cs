/*
 * Collects, in two static sorted lists, the warehouse object for each goods-receipt package
 * position and for each goods-receipt article position, and turns matching pairs into stored
 * packages. GebindeLagerObjekteAnlegen reads the package-to-article assignments from the database
 * for every recorded package position. It then creates or extends the matching Gebinde and links
 * the article's warehouse object to it. Clear runs that step and then empties both lists, but only
 * while no caller has blocked clearing through CanClear. All state is static, so every caller
 * shares the same lists and counter.
 */
using DatabaseLibrary;
using System.Collections.Generic;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;

namespace WaWi.Artikel.Gebindeverwaltung
{
    /// <summary>
    /// Ordnet Wareneingangsartikel, die Gebinde sind, den Gebindeartikeln aus dem Wareneingang, die innerhalb eines Gebindes vorhanden sind, zu.
    /// </summary>
    public static class GebindeObjektZuordnungen
    {
        private static SortedList<int, int> gebindePositionsObjekteZuLagerObjekte = new SortedList<int, int>();

        /// <summary>
        /// GebindePositionsID mit LagerobjektID
        /// </summary>
        public static SortedList<int, int> GebindePositionsObjekteZuLagerObjekte
        {
            get { return gebindePositionsObjekteZuLagerObjekte; }
        }

        private static bool canClear = false;

        /// <summary>
        /// Works as a nesting counter rather than a plain flag. Setting false increments
        /// canClearLevel, setting true decrements it, and the getter reports true when the level is
        /// zero or below. Example: false, false, true leaves the level at 1 and CanClear false; one
        /// more true brings it to 0 and CanClear true.
        /// </summary>
        public static bool CanClear
        {
            get { return canClear; }
            set 
            {
                if (value)
                    canClearLevel--;
                else
                    canClearLevel++;
                canClear = canClearLevel <= 0;
            }
        }

        private static int canClearLevel = 0;

        private static SortedList<int, int> artikelPositionsObjekteZuLagerObjekte = new SortedList<int, int>();

        /// <summary>
        /// ArtikelPositionsID mit LagerobjektID
        /// </summary>
        public static SortedList<int, int> ArtikelPositionsObjekteZuLagerObjekte
        {
            get { return artikelPositionsObjekteZuLagerObjekte; }
        }

        /// <summary>
        /// Does nothing unless the level is exactly zero. Pending pairs are turned into packages
        /// first; the two Clear calls then also drop entries that step left behind, such as article
        /// positions no package claimed.
        /// </summary>
        public static void Clear()
        {
            if (canClearLevel != 0)
                return;
            GebindeLagerObjekteAnlegen(DbConnection.Current);
            GebindePositionsObjekteZuLagerObjekte.Clear();
            ArtikelPositionsObjekteZuLagerObjekte.Clear();
        }

        /// <summary>
        /// Legt Gebinde an, wenn die existierenden Artikel den Gebindeträger beinhalten.
        /// </summary>
        public static void GebindeLagerObjekteAnlegen(DbConnection dbConn)
        {
            // Keys are gathered here and removed after the loop, because a SortedList cannot be
            // changed while its Keys are being enumerated.
            List<int> gebindeToRemove = new List<int>();
            List<int> artikelToRemove = new List<int>();
            foreach (int eingangsgebindeobjektid in GebindePositionsObjekteZuLagerObjekte.Keys)
            {
                List<GebindeEinkaufArtikelObjektZuordnung> gezugeobj = GebindeEinkaufArtikelObjektZuordnung.GetZugeordneteArtikelZuordnungen(eingangsgebindeobjektid, dbConn);
                foreach (GebindeEinkaufArtikelObjektZuordnung gebindeZuordnung in gezugeobj)
                {
                    // Only article positions recorded in the static list are handled; assignments
                    // to other article objects are skipped.
                    if (artikelPositionsObjekteZuLagerObjekte.ContainsKey(gebindeZuordnung.EinkaufArtikelObjektID))
                    {
                        int gebindelagerobjektid = 0;
                        int artikellagerobjektid = 0;
                        if (GebindePositionsObjekteZuLagerObjekte.TryGetValue(eingangsgebindeobjektid, out gebindelagerobjektid) && 
                            ArtikelPositionsObjekteZuLagerObjekte.TryGetValue(gebindeZuordnung.EinkaufArtikelObjektID, out artikellagerobjektid))
                        {
                            var gebindelagerobj = new LagerEinzelobjekt(gebindelagerobjektid);
                            var artikellagerobj = new LagerEinzelobjekt(artikellagerobjektid);
                            var gebindeArtikel = Variante.Load(gebindelagerobj.VariantenID);
                            Variante.Load(artikellagerobj.VariantenID);
                            // Looks up definitions for the article's variant combined with the
                            // package's variant. Without a match, the article is neither packed
                            // nor removed from its list.
                            List<Gebindedefinition> Gdefs = Gebindedefinition.GetGebindeDefinitionenArtikelGebindeArtikel(
                                artikellagerobj.VariantenID, gebindelagerobj.VariantenID, dbConn);
                            if (Gdefs.Count > 0)
                            {
                                // With several matching definitions, the first one returned is
                                // used.
                                var Gdef = Gdefs[0];
                                // Vorhandenes Gebinde suchen
                                Gebinde gebinde = Gebinde.LadenMitLagerEinzelObjektID(gebindelagerobjektid);
                                // No package exists yet for this warehouse object, so one is built
                                // from the package article's master data and the chosen
                                // definition.
                                if (gebinde == null) 
                                {
                                    gebinde = new Gebinde(gebindeArtikel);
                                    gebinde.LagerEinzelObjekt = gebindelagerobj;
                                    gebinde.Beschreibung = gebindeArtikel.Beschreibung;
                                    gebinde.Bezeichnung = gebindeArtikel.Bezeichnung;
                                    gebinde.Breite = gebindeArtikel.Breite;
                                    gebinde.Gebindedefinition = Gdef;
                                    gebinde.GebindedefinitionID = Gdef.ID;
                                    gebinde.Höhe = gebindeArtikel.Höhe;
                                    gebinde.Länge = gebindeArtikel.Länge;
                                    gebinde.LagerPlatz = gebindeArtikel.DefaultLager;
                                }
                                // The article quantity is converted with the purchase factor
                                // before it is added. For example, 10 units with a factor of 2.5
                                // raise the package quantity by 25. Because an existing package is
                                // reused, repeated runs accumulate.
                                gebinde.Menge += artikellagerobj.Menge * artikellagerobj.Einkaufsfaktor.FaktorEkZuLagerZurBerechnung;
                                gebinde.Save();

                                // The package is saved first so that its ID exists when the
                                // article's warehouse object is linked to it.
                                artikellagerobj.GebindeID = gebinde.ID;
                                artikellagerobj.Save();

                                artikelToRemove.Add(gebindeZuordnung.EinkaufArtikelObjektID);
                            }
                        }
                    }
                }
                // Every package position is dropped after one pass, whether or not any article was
                // matched.
                gebindeToRemove.Add(eingangsgebindeobjektid);
            }
            foreach (int gelagerteGebindeID in gebindeToRemove)
            {
                gebindePositionsObjekteZuLagerObjekte.Remove(gelagerteGebindeID);
            }
            foreach (int gelagerteArtikelID in artikelToRemove)
            {
                artikelPositionsObjekteZuLagerObjekte.Remove(gelagerteArtikelID);
            }
        }
    }
}
