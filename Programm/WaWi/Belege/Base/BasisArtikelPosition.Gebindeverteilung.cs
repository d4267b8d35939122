/*
 * Distributes an article position's quantity across the single objects of a container position
 * (Gebindeträger), using the capacity from a Gebindedefinition. Each link is stored as a
 * GebindeBestellungArtikelObjektZuordnung record through DbConnection.Current.
 * SetzeGebindeObjektVerteilungVorschlag runs its phases in a fixed order: it reconciles existing
 * links and collects containers with spare room, merges unassigned article objects into them,
 * splits oversized objects, finds or creates containers for the rest, then fills spare room and
 * creates new article/container pairs. A running artikelMenge holds the undistributed quantity and
 * is checked between phases. Two independent helpers parse newline-separated customer position
 * text into VDA fields and build a one-line summary of charges, serials, drawing numbers and
 * versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Gebindeverwaltung;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Serials;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Belege;

namespace WaWi.Belege.Base
{
    /// <summary>
    /// Klasse für formularübergreifend verwendbare Methoden welche Artikelpositionen (z.B Belegpositionen oder Lagerpositionen) berechnen und verwalten
    /// </summary>
    public partial class BasisArtikelPosition : IArtikelPosition, WaWi.Artikel.Lagerverwaltung.Lagerplanung.ILagerplanung
    {
        #region Methoden

        /// <summary>
        /// Setzte das Gebindeobjekt, welches zur Verteilung genutzt wird, anhand der Gebindeverteilung aus der Gebindedefinition.
        /// </summary>
        /// <param name="artikelposition">Belegposition, die zu verteilende Objekt enthält.</param>
        /// <param name="gebindeposition">Belegposition, die bisher ein nicht benötigtes Objekt enthält.</param>
        /// <param name="gebdef">Gebindedefinnition, die die Zuordnung von Gebindekapazitäten definiert.</param>
        public static void SetzeGebindeObjektVerteilungVorschlag(IArtikelPosition artikelposition, IArtikelPosition gebindeposition, Gebindedefinition gebdef)
        {
            // Both positions must be BasisArtikelPosition instances; otherwise the method returns
            // without changing anything, not even the container quantity.
            if (artikelposition == null || gebindeposition == null || !(gebindeposition is BasisArtikelPosition) || !(artikelposition is BasisArtikelPosition))
                return;
            // Only an article position that is not itself a container may be distributed, and only
            // into a position of type Gebindeträger.
            if ((artikelposition.PositionsTyp == PositionsTyp.Gebindeträger) || (gebindeposition.PositionsTyp != PositionsTyp.Gebindeträger))
            {
                return;
            }
            if (gebdef == null)
                return; //Fehlende Zuordnung darf nicht zu kompletter Verzögerung der Erfassung führen!!!
            // kapazität is the article quantity one container object holds; every phase below
            // compares quantities against it.
            decimal kapazität = gebdef.Kapazität;
            decimal artikelMenge = artikelposition.Menge;
            if (artikelMenge <= 0)
            {
                // With nothing to distribute, only the container quantity is refreshed: each
                // container object carries Menge 1, so the position's Menge becomes the number of
                // container objects.
                gebindeposition.Menge = gebindeposition.EinzelObjekte.Count;
                return;
            }

            // Working lists: containers with spare room, article objects already linked, article
            // objects still unlinked, and a snapshot of the article objects.
            List<IPositionsEinzelObjekt> überschüssigeGebindeObjekte = new List<IPositionsEinzelObjekt>();
            List<IPositionsEinzelObjekt> bereitsVerteilteGebindeObjekte = new List<IPositionsEinzelObjekt>();
            List<IPositionsEinzelObjekt> unverteilteObjekte = new List<IPositionsEinzelObjekt>();
            List<IPositionsEinzelObjekt> zuÜbertragendeObjekte = new List<IPositionsEinzelObjekt>();
            // The matching loop below walks this snapshot instead of the live collection, while
            // the split branch inside it creates new objects for the same position.
            foreach (IPositionsEinzelObjekt artObj in artikelposition.EinzelObjekte)
            {
                zuÜbertragendeObjekte.Add(artObj);
            }

            //Verteilung prüfen
            if (gebindeposition.EinzelObjekte.Count > 0)
            {
                // Reconciliation: for each existing container object, its stored links are
                // compared with the current article objects and its remaining room is computed.
                foreach (IPositionsEinzelObjekt gebindeObjekt in gebindeposition.EinzelObjekte)
                {
                    // Free room is capacity minus the quantity already linked in the database; for
                    // example, capacity 10 with 8 linked leaves 2.
                    decimal belegteMenge = GebindeBestellungArtikelObjektZuordnung.GetGebindeObjektBelegteMenge(gebindeObjekt.BestellungArtikelObjektID);
                    decimal gebindeObjektRest = kapazität - belegteMenge;
                    // Only links stored for this container object are checked, and each is matched
                    // to at most one article object by BestellungArtikelObjektID.
                    foreach (GebindeBestellungArtikelObjektZuordnung zuordnung in GebindeBestellungArtikelObjektZuordnung.GetZugeordneteArtikelZuordnungen(gebindeObjekt.BestellungArtikelObjektID, DbConnection.Current))
                    {
                        foreach (IPositionsEinzelObjekt zuordObjekt in zuÜbertragendeObjekte)
                        {
                            bool istZugeordnet = false;
                            if (zuordObjekt.BestellungArtikelObjektID == zuordnung.BestellungArtikelObjektID)
                            {
                                // A link whose quantity equals the article object's quantity stays
                                // as it is; any difference is moved into the link as far as the
                                // container's free room allows.
                                if (zuordObjekt.Menge != zuordnung.Menge)
                                {
                                    decimal rest = zuordObjekt.Menge - zuordnung.Menge;
                                    // rest is negative when the article object is smaller than its
                                    // link, and then always takes this branch: with link 6 and
                                    // object 4, rest is -2, the link drops to 4 and the free room
                                    // grows by 2.
                                    if (rest <= gebindeObjektRest)
                                    {
                                        zuordnung.Menge += rest;
                                        gebindeObjektRest -= rest;

                                        zuordnung.Save();
                                    }
                                    else
                                    {
                                        // The container takes only what fits, and the overflow is
                                        // split into a new article object. Example with free room
                                        // 2, link 3 and object 7: rest is 4, the link grows to 5,
                                        // the new object gets 2 and the original drops to 5, equal
                                        // to its link.
                                        zuordnung.Menge += gebindeObjektRest;
                                        zuordnung.Save();
                                        rest -= gebindeObjektRest;
                                        gebindeObjektRest -= gebindeObjektRest;
                                        PositionsEinzelObjekt zuordnungsObjekt = zuordObjekt as PositionsEinzelObjekt; //(explizite Wandlung wg. neu zu erzeugendem Objekt)
                                        // The split-off object is built from the article position
                                        // and the original object, and it carries the overflow;
                                        // EtikettenProCharge is set to 0, as for every object this
                                        // method creates.
                                        PositionsEinzelObjekt neuesObjekt = new PositionsEinzelObjekt(artikelposition as BasisArtikelPosition, zuordnungsObjekt);
                                        neuesObjekt.Menge = rest;

                                        // Reducing the original by the overflow keeps it equal to
                                        // its enlarged link.
                                        zuordObjekt.Menge -= rest;
                                        zuordObjekt.Save();
                                        neuesObjekt.EtikettenProCharge = 0;
                                        //Objektverteilung in Identifizierungspositionen übernehmen
                                        artikelposition.EinzelObjekte.Save();
                                    }
                                }

                                // The matched object counts as linked even when its link was only
                                // partly adjusted.
                                bereitsVerteilteGebindeObjekte.Add(zuordObjekt);
                                istZugeordnet = true;
                            }
                            if (istZugeordnet)
                            {
                                // The linked quantity counts as distributed, and break ends the
                                // search once the matching article object is found.
                                artikelMenge -= zuordnung.Menge;
                                break;
                            }
                        }
                    }
                    // Containers that still have room after reconciliation become the candidates
                    // for the later phases.
                    if (gebindeObjektRest > 0)
                        überschüssigeGebindeObjekte.Add(gebindeObjekt);
                }

                // Article objects of the live collection whose ID matched no stored link are the
                // ones left to distribute.
                foreach (IPositionsEinzelObjekt zuordObjekt in artikelposition.EinzelObjekte)
                {
                    bool zugeordnet = false;
                    foreach (IPositionsEinzelObjekt zugeordnetesObjekt in bereitsVerteilteGebindeObjekte)
                    {
                        if (zugeordnetesObjekt.BestellungArtikelObjektID == zuordObjekt.BestellungArtikelObjektID)
                        {
                            zugeordnet = true;
                            break;
                        }
                    }
                    if (!zugeordnet)
                        unverteilteObjekte.Add(zuordObjekt);
                    //Jetzt alle Gebindeobjekte und Artikelobjekte von einander abziehen und danach verteilen
                }
            }
            else
            {
                //Alle Objekte sind noch zu verteilen --> müssen nicht von einander abgezogen werden.
                foreach (IPositionsEinzelObjekt zuordObjekt in artikelposition.EinzelObjekte)
                {
                    // Without any container object there are no links, so every article object is
                    // unassigned.
                    unverteilteObjekte.Add(zuordObjekt);
                }
            }
            #region TEILLÖSCHUNG
            //Prüfen, ob die restlichen Objekte des Artikels in bereits bestehenden Gebindeobjekte verteilt werden können.
            if (artikelMenge <= 0)
            {
                // Stop here when the existing links already cover the article quantity.
                gebindeposition.Menge = gebindeposition.EinzelObjekte.Count;
                return;
            }
            // ungebundeneObjekte collects placed objects. Placed objects and full containers are
            // removed only after the loops, because a List<T> throws when it is changed during its
            // own foreach.
            List<IPositionsEinzelObjekt> ungebundeneObjekte = new List<IPositionsEinzelObjekt>();
            List<IPositionsEinzelObjekt> überschüssigeGebindeObjekteLöschen = new List<IPositionsEinzelObjekt>();
            // TEILLÖSCHUNG: each unassigned object is tried against each spare container until the
            // merge check accepts it or its quantity has dropped to zero.
            foreach (IPositionsEinzelObjekt unverteiltesObjekt in unverteilteObjekte)
            {
                foreach (IPositionsEinzelObjekt überschüssigesObjekt in überschüssigeGebindeObjekte)
                {
                    if (!ungebundeneObjekte.Contains(unverteiltesObjekt))
                    {
                        decimal artObjektMenge = unverteiltesObjekt.Menge;

                        // artObjektMenge is read before the check, so any drop in the object's
                        // Menge during the check can be measured afterwards.
                        bool zusammenfassungMöglich = PrüfeGebindeObjektVerteilungZusammenfassungMöglich(artikelposition, unverteiltesObjekt, überschüssigesObjekt);

                        // The linked quantity is read only after the check has run, so if the
                        // check stored a link, the full-container test already sees it.
                        decimal belegteMenge = GebindeBestellungArtikelObjektZuordnung.GetGebindeObjektBelegteMenge(überschüssigesObjekt.BestellungArtikelObjektID);
                        //Feststellen, ob Gebindeobjekt voll ist, falls ja, dann ist dieses "verbrannt" und darf nicht (mehr) genutzt werden, weil ja alle Artikelobjekte geprüft werden
                        if ((kapazität - belegteMenge) <= 0)
                        {
                            überschüssigeGebindeObjekteLöschen.Add(überschüssigesObjekt);
                        }
                        //Feststellen, ob unverteiltes Objekt vollständig einem vorhandenen Gebindeobjekt zugewiesen wird, falls ja, "verbrennt" dieses
                        if ((unverteiltesObjekt.Menge <= 0) || zusammenfassungMöglich)
                        {
                            // An accepted or emptied object is marked, so the remaining containers
                            // skip it.
                            ungebundeneObjekte.Add(unverteiltesObjekt);
                        }
                        // An accepted object counts in full; otherwise only what the check took
                        // off the object is deducted, for example 5 before and 3 after deducts 2.
                        if (zusammenfassungMöglich)
                        {
                            artikelMenge -= artObjektMenge;
                        }
                        else
                        {
                            artikelMenge -= (artObjektMenge - unverteiltesObjekt.Menge);
                        }
                    }
                }
                // Full containers are dropped after each object, so the next unassigned object no
                // longer tries them.
                foreach (IPositionsEinzelObjekt überschüssigesLöschObjekt in überschüssigeGebindeObjekteLöschen)
                {
                    überschüssigeGebindeObjekte.Remove(überschüssigesLöschObjekt);
                }
                überschüssigeGebindeObjekteLöschen.Clear();
            }

            // Placed objects leave the unassigned list here, after the loop that enumerated that
            // list.
            foreach (IPositionsEinzelObjekt ungebundenesObjekt in ungebundeneObjekte)
            {
                unverteilteObjekte.Remove(ungebundenesObjekt);
            }
            ungebundeneObjekte.Clear();
            #endregion

            #region AUFSPLITTUNG
            //Prüfen, ob die restlichen Objekte auf neue bzw. andere bestehende Objekte verteilt werden müssen.
            if (artikelMenge <= 0)
            {
                // Stop here when merging has covered the remaining quantity.
                gebindeposition.Menge = gebindeposition.EinzelObjekte.Count;
                return;
            }
            // AUFSPLITTUNG: an unassigned object larger than the capacity is cut into
            // full-capacity objects, each linked to its own new container object.
            foreach (IPositionsEinzelObjekt unverteiltesObjekt in unverteilteObjekte)
            {
                if (unverteiltesObjekt.Menge > kapazität)
                {
                    //Artikelobjekt muss aufgeteilt werden, da es größer als die Kapazität des Gebindes ist!
                    PositionsEinzelObjekt unverteiltesObjektSplit = unverteiltesObjekt as PositionsEinzelObjekt; //(Wg. späterer Neuanlagen im folgenden ist explizites Casting erforderlich)
                    BasisArtikelPosition positionsobjekt = (artikelposition as BasisArtikelPosition);
                    decimal unverteiltesObjektMenge = unverteiltesObjekt.Menge;
                    // Example with capacity 10 and an object of 25: two new objects of 10 are
                    // created, each with a new container; the original is set to 5 and
                    // artikelMenge drops by 20. The original stays unassigned for the next phase.
                    while (unverteiltesObjektMenge > kapazität)
                    {
                        //Aufsplitten
                        PositionsEinzelObjekt neuesObjekt = new PositionsEinzelObjekt(positionsobjekt, unverteiltesObjektSplit);
                        neuesObjekt.Menge = kapazität;
                        neuesObjekt.EtikettenProCharge = 0;

                        // A container object always gets Menge 1, which is why the container
                        // position's quantity is taken from its object count.
                        IPositionsEinzelObjekt neuesGebindeObjekt = new PositionsEinzelObjekt(gebindeposition);
                        neuesGebindeObjekt.Menge = 1;
                        neuesGebindeObjekt.EtikettenProCharge = 0;
                        //Unverteiltes Objekt Updaten, damit es in der Quantitätsanzeige eingearbeitet wird und die Gebindeposition erkennt, daß dort Objekte im System vorhanden sind
                        artikelposition.EinzelObjekte.Save();
                        gebindeposition.EinzelObjekte.Save();

                        //Artikelositionsobjekt in Gebindeobjekt verteilen
                        GebindeBestellungArtikelObjektZuordnung gebObjektZuordnung = new GebindeBestellungArtikelObjektZuordnung(DbConnection.Current);
                        // The IDs copied into the link are read only after both collections were
                        // saved.
                        gebObjektZuordnung.BestellungGebindeObjektID = neuesGebindeObjekt.BestellungArtikelObjektID;
                        gebObjektZuordnung.BestellungArtikelObjektID = neuesObjekt.BestellungArtikelObjektID;
                        gebObjektZuordnung.Menge = neuesObjekt.Menge;
                        gebObjektZuordnung.Save();

                        unverteiltesObjektMenge -= kapazität;
                        artikelMenge -= kapazität;
                        // The original object takes its remainder only once that remainder fits
                        // into one container; until then only the local counter shrinks.
                        if (unverteiltesObjektMenge <= kapazität)
                        {
                            unverteiltesObjekt.Menge = unverteiltesObjektMenge;
                        }
                    }
                }
            }
            #endregion

            #region NEUZUORDNUNG
            //Prüfen, ob die bestehenden, überschüssigen Gebindeobjekte ausreichen, oder neue Gebindeobjekte erstellt werden müssen
            foreach (IPositionsEinzelObjekt unverteiltesObjekt in unverteilteObjekte)
            {
                // NEUZUORDNUNG: every remaining unassigned object stays in this loop until a spare
                // container accepts it. If none does, a new container object is added to the
                // candidates and all candidates are tried again.
                bool ungebunden = false;
                while (!ungebunden)
                {
                    foreach (IPositionsEinzelObjekt überschüssigesObjekt in überschüssigeGebindeObjekte.ToList())
                    {
                        decimal artObjektMenge = unverteiltesObjekt.Menge;
                        // Candidates are checked in turn until one accepts the object.
                        bool zusammenfassungMöglich = PrüfeGebindeObjektVerteilungZusammenfassungMöglich(artikelposition, unverteiltesObjekt, überschüssigesObjekt);

                        decimal belegteMenge = GebindeBestellungArtikelObjektZuordnung.GetGebindeObjektBelegteMenge(überschüssigesObjekt.BestellungArtikelObjektID);
                        //Feststellen, ob Gebindeobjekt voll ist, falls ja, dann ist dieses "verbrannt" und darf nicht (mehr) genutzt werden, weil ja alle Artikelobjekte geprüft werden
                        if ((kapazität - belegteMenge) <= 0)
                        {
                            // Removing from the list works here because the loop enumerates a
                            // copy of it.
                            überschüssigeGebindeObjekte.Remove(überschüssigesObjekt);
                        }
                        //Feststellen, ob unverteiltes Objekt vollständig einem vorhandenen Gebindeobjekt zugewiesen wird, falls ja, "verbrennt" dieses
                        if ((unverteiltesObjekt.Menge <= 0) || zusammenfassungMöglich)
                        {
                            ungebundeneObjekte.Add(unverteiltesObjekt);
                            ungebunden = true;
                        }
                        if (zusammenfassungMöglich)
                        {
                            artikelMenge -= artObjektMenge;
                        }
                        else
                        {
                            artikelMenge -= (artObjektMenge - unverteiltesObjekt.Menge);
                        }
                        if (ungebunden)
                            break;
                    }
                    // When no candidate accepted the object, a new empty container object is
                    // created and saved; being added at the end of the list, it is the last
                    // candidate in the next pass.
                    if (!ungebunden)
                    {
                        //Neues Gebindeobjekt erstellen
                        IPositionsEinzelObjekt neuesGebindeObjekt = new PositionsEinzelObjekt(gebindeposition);
                        neuesGebindeObjekt.Menge = 1;
                        neuesGebindeObjekt.EtikettenProCharge = 0;
                        gebindeposition.EinzelObjekte.Save();
                        überschüssigeGebindeObjekte.Add(neuesGebindeObjekt);
                    }
                }
            }
            // Objects placed in this phase leave the unassigned list, and ungebundeneObjekte is
            // emptied.
            foreach (IPositionsEinzelObjekt entfObjekt in ungebundeneObjekte)
            {
                unverteilteObjekte.Remove(entfObjekt);
            }
            ungebundeneObjekte.Clear();
            #endregion

            #region ZUWEISUNG
            //Prüfen, ob die restlichen Objekte noch verteilt werden müssen.
            if (artikelMenge <= 0)
            {
                // Stop here once the remaining quantity is covered; unverteilteObjekte is not used
                // after this point.
                gebindeposition.Menge = gebindeposition.EinzelObjekte.Count;
                return;
            }
            // ZUWEISUNG and NEUANLAGEN run only for articles without NummernverwaltungInLager; for
            // other articles the method ends after this check without setting the container
            // quantity.
            if ((artikelMenge > 0) & !artikelposition.Artikel.NummernverwaltungInLager)
            {
                //Restmenge auf neues Gebindeobjekt verteilen
                foreach (IPositionsEinzelObjekt überschüssigesObjekt in überschüssigeGebindeObjekte)
                {
                    // Each spare container with room receives a new article object sized to the
                    // smaller of its free room and the remaining quantity; full containers are
                    // skipped.
                    decimal belegteMenge = GebindeBestellungArtikelObjektZuordnung.GetGebindeObjektBelegteMenge(überschüssigesObjekt.BestellungArtikelObjektID);
                    decimal gebindeObjektRest = kapazität - belegteMenge;
                    if (gebindeObjektRest <= 0) continue;//Gebindeobjekt ist voll.

                    if (artikelMenge <= 0) break;
                    //Menge != null und Gebindeplatz verfügbar
                    IPositionsEinzelObjekt neuesObjekt = null;
                    // Example: free room 8 and artikelMenge 6 give an object of 6; free room 4 and
                    // artikelMenge 6 give 4 and leave 2. When both are equal, the first branch
                    // wins with the same amount.
                    if ((artikelMenge > 0) && (gebindeObjektRest >= artikelMenge))
                    {
                        //Noch Platz auf bestehendem Gebindeobjekt, wenn Artikelobjekt vollständig verteilt wird
                        neuesObjekt = new PositionsEinzelObjekt(artikelposition);
                        neuesObjekt.Menge = artikelMenge;
                        neuesObjekt.EtikettenProCharge = 0;
                    }
                    else if ((artikelMenge > 0) && (gebindeObjektRest <= artikelMenge))
                    {

                        //Noch Platz auf bestehendem Gebindeobjekt, wenn Artikelobjekt nicht vollständig verteilt wird
                        neuesObjekt = new PositionsEinzelObjekt(artikelposition);
                        neuesObjekt.Menge = gebindeObjektRest;
                        neuesObjekt.EtikettenProCharge = 0;
                    }

                    artikelposition.EinzelObjekte.Save();
                    // The new object is then offered to the same container through the merge
                    // check. artikelMenge falls by the whole amount if the check accepts it, or by
                    // what the check took from the object.
                    decimal artObjektMenge = neuesObjekt.Menge;
                    bool zusammenfassungMöglich = PrüfeGebindeObjektVerteilungZusammenfassungMöglich(artikelposition, neuesObjekt, überschüssigesObjekt);
                    
                    if (zusammenfassungMöglich)
                    {
                        artikelMenge -= artObjektMenge;
                    }
                    else
                    {
                        artikelMenge -= (artObjektMenge - neuesObjekt.Menge);
                    }

                    // A new object that the check emptied is deleted and the collection saved, so
                    // it does not stay on the position with quantity zero.
                    if(neuesObjekt.Menge <= 0)
                    {
                        neuesObjekt.Delete();
                        artikelposition.EinzelObjekte.Save();
                    }
                }
            }
            #endregion

            #region NEUANLAGEN
            //Prüfen, ob ggf. Gebindeobjekte nachgelegt werden müssen
            if (artikelMenge <= 0)
            {
                // Stop here once the spare containers have taken the rest.
                gebindeposition.Menge = gebindeposition.EinzelObjekte.Count;
                return;
            }
            if ((artikelMenge > 0) & !artikelposition.Artikel.NummernverwaltungInLager)
            {
                // NEUANLAGEN: the remaining quantity gets new article/container pairs, each pair
                // linked by a new assignment record.
                while (artikelMenge > 0)
                {
                    if (artikelMenge > kapazität)
                    {
                        // Full-capacity pairs are created while more than one capacity remains,
                        // and the else branch below takes the rest. With capacity 10, 25 gives 10,
                        // 10 and 5; exactly 20 gives one pair of 10 here and the second pair of 10
                        // in the else branch.
                        for (; artikelMenge > kapazität; artikelMenge -= kapazität)
                        {
                            //Neues Artikelobjekt mit KapazitätMenge anlegen
                            IPositionsEinzelObjekt neuesArtikelObjekt = new PositionsEinzelObjekt(artikelposition);
                            neuesArtikelObjekt.Menge = kapazität;
                            neuesArtikelObjekt.EtikettenProCharge = 0;
                            //Neues Gebindeobjekt anlegen
                            IPositionsEinzelObjekt neuesGebindeObjekt = new PositionsEinzelObjekt(gebindeposition);
                            neuesGebindeObjekt.Menge = 1;
                            neuesGebindeObjekt.EtikettenProCharge = 0;
                            //Unverteiltes Objekt Updaten, damit es in der Quantitätsanzeige eingearbeitet wird und die Gebindeposition erkennt, daß dort Objekte im System voranden sind
                            artikelposition.EinzelObjekte.Save();
                            gebindeposition.EinzelObjekte.Save();

                            //Artikelositionsobjekt in Gebindeobjekt verteilen
                            GebindeBestellungArtikelObjektZuordnung gebObjektZuordnung = new GebindeBestellungArtikelObjektZuordnung(DbConnection.Current);
                            gebObjektZuordnung.BestellungGebindeObjektID = neuesGebindeObjekt.BestellungArtikelObjektID;
                            gebObjektZuordnung.BestellungArtikelObjektID = neuesArtikelObjekt.BestellungArtikelObjektID;
                            gebObjektZuordnung.Menge = neuesArtikelObjekt.Menge;
                            gebObjektZuordnung.Save();
                        }
                    }
                    else
                    {
                        //Neues Artikelobjekt mit Rest-Menge anlegen
                        IPositionsEinzelObjekt neuesArtikelObjekt = new PositionsEinzelObjekt(artikelposition);
                        neuesArtikelObjekt.Menge = artikelMenge;
                        neuesArtikelObjekt.EtikettenProCharge = 0;
                        //Neues Gebindeobjekt anlegen
                        IPositionsEinzelObjekt neuesGebindeObjekt = new PositionsEinzelObjekt(gebindeposition);
                        neuesGebindeObjekt.Menge = 1;
                        neuesGebindeObjekt.EtikettenProCharge = 0;
                        //Unverteiltes Objekt Updaten, damit es in der Quantitätsanzeige eingearbeitet wird und die Gebindeposition erkennt, daß dort Objekte im System voranden sind
                        artikelposition.EinzelObjekte.Save();
                        gebindeposition.EinzelObjekte.Save();

                        //Artikelositionsobjekt in Gebindeobjekt verteilen
                        GebindeBestellungArtikelObjektZuordnung gebObjektZuordnung = new GebindeBestellungArtikelObjektZuordnung(DbConnection.Current);
                        gebObjektZuordnung.BestellungGebindeObjektID = neuesGebindeObjekt.BestellungArtikelObjektID;
                        gebObjektZuordnung.BestellungArtikelObjektID = neuesArtikelObjekt.BestellungArtikelObjektID;
                        gebObjektZuordnung.Menge = neuesArtikelObjekt.Menge;
                        gebObjektZuordnung.Save();
                        // Setting artikelMenge to zero ends the while loop; the method then ends
                        // without the container quantity update that the earlier exits perform.
                        artikelMenge -= artikelMenge;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Liefert aus Kundenposition die Strings zurück
        /// </summary>
        public static void VDAdatenAusKundenposition(string Kpn, out string ZeichenKunde, out string LagerKunde, out VDAverwendungsschlüssel Verwschl)
        {
            string[] s = Kpn.Split('\n');
            ZeichenKunde = (s.Length > 1) ? s[1] : "";
            LagerKunde = (s.Length > 2) ? s[2] : "";
            // Only a fourth line starting with a digit from 1 to 8 selects a key by that digit;
            // anything else, including a missing or empty line, yields Serie. For example, the
            // lines "A", "B", "C", "3x" give ZeichenKunde "B", LagerKunde "C" and the key with ID
            // 3.
            if ((s.Length > 3) && (s[3].Length > 0) && (s[3][0] > '0') && (s[3][0] <= '8'))
            {
                // The range check ensures Int32.Parse succeeds; any exception from the lookup also
                // falls back to Serie.
                try { Verwschl = VDAverwendungsschlüssel.GetByID(Int32.Parse(s[3].Substring(0, 1))); }
                catch { Verwschl = VDAverwendungsschlüssel.Serie; }
            }
            else Verwschl = VDAverwendungsschlüssel.Serie;
        }


        /// <summary>
        /// Builds one text line from the position's single objects: all charges, then serials,
        /// drawing numbers and versions. Each group is led once by its label, passed through
        /// Sprachtools.Translate, and each value is followed by "; ".
        /// </summary>
        public static string Stringbauen(IArtikelPosition Apos)
        {
            //Zusatzinormationen aufbauen:
            string charges = "";
            string serials = "";
            string znrs = "";
            string vers = "";
            bool bslash = false;//Slash(;) bei Trennung verschiedener Sub-Angaben (Zeichnungsnummern, Versionen,...) vor Seriennummer oder Charge gesetzt
            bool bc = false;			//Charge vorhanden?
            bool bs = false;			//Seriennummer vorhanden?
            bool bz = false;			//Zeichnungsnummer vorhanden?
            bool bv = false;			//Version vorhanden?

            // The collection type decides how items are read: a BasisPositionsObjektCollection is
            // walked as PositionsEinzelObjekt, anything else as FolgePositionsObjekt. The foreach
            // cast throws InvalidCastException for an item of another type, and both loops build
            // the same text.
            if (Apos.EinzelObjekte is BasisPositionsObjektCollection)
            {
                foreach (PositionsEinzelObjekt posobj in Apos.EinzelObjekte)
                {
                    if (posobj.Charge != "")
                    {
                        if (!bc)
                        {
                            charges += Sprachtools.Translate("C/N: ");
                            bc = true;
                        }
                        // Every charge sets bslash. The next group whose label is written after
                        // that gets " | " in front and clears the flag, so a group that starts
                        // without a pending charge gets no separator.
                        charges += posobj.Charge + "; ";
                        bslash = true;
                    }

                    if (posobj.Serial != "")
                    {
                        if (!bs)
                        {
                            if (bslash)
                            {
                                serials += " | ";
                                bslash = false;
                            }
                            serials += Sprachtools.Translate("S/N: ");
                            bs = true;
                        }
                        serials += posobj.Serial + "; ";
                    }

                    if (posobj.Zeichnungsnummer != "")
                    {
                        if (!bz)
                        {
                            if (bslash)
                            {
                                znrs += " | ";
                                bslash = false;
                            }
                            znrs += Sprachtools.Translate("Z/N: ");
                            bz = true;
                        }
                        znrs += posobj.Zeichnungsnummer + "; ";
                    }

                    if (posobj.Version != "")
                    {
                        if (!bv)
                        {
                            if (bslash)
                            {
                                vers += " | ";
                                bslash = false;
                            }
                            vers += Sprachtools.Translate("Version: ");
                            bv = true;
                        }
                        vers += posobj.Version + "; ";
                    }
                }
            }
            else
            {
                foreach (FolgePositionsObjekt folgeposobj in Apos.EinzelObjekte)
                {
                    if (folgeposobj.Charge != "")
                    {
                        if (!bc)
                        {
                            charges += Sprachtools.Translate("C/N: ");
                            bc = true;
                        }
                        charges += folgeposobj.Charge + "; ";
                        bslash = true;
                    }

                    if (folgeposobj.Serial != "")
                    {
                        if (!bs)
                        {
                            if (bslash)
                            {
                                serials += " | ";
                                bslash = false;
                            }
                            serials += Sprachtools.Translate("S/N: ");
                            bs = true;
                        }
                        serials += folgeposobj.Serial + "; ";
                    }

                    if (folgeposobj.Zeichnungsnummer != "")
                    {
                        if (!bz)
                        {
                            if (bslash)
                            {
                                znrs += " | ";
                                bslash = false;
                            }
                            znrs += Sprachtools.Translate("Z/N: ");
                            bz = true;
                        }
                        znrs += folgeposobj.Zeichnungsnummer + "; ";
                    }

                    if (folgeposobj.Version != "")
                    {
                        if (!bv)
                        {
                            if (bslash)
                            {
                                vers += " | ";
                                bslash = false;
                            }
                            vers += Sprachtools.Translate("Version: ");
                            bv = true;
                        }
                        vers += folgeposobj.Version + "; ";
                    }
                }
            }

            // The groups are joined in a fixed order, and trailing semicolons and spaces are
            // trimmed. Example with untranslated labels and objects (charge A, serial S1) then
            // (charge B): "C/N: A; B; " plus " | S/N: S1; " gives "C/N: A; B;  | S/N: S1". No
            // objects or no values give an empty string.
            return (charges + serials + znrs + vers).TrimEnd(';', ' ');
        }
        #endregion
    }
}
