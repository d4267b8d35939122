using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DatabaseLibrary;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;

namespace WaWi.Belege.Base
{
    /// <summary>
    /// Enthält alle Positionen eines Beleges.
    /// </summary>
    public class PositionsCollection
    {
        /// <summary>
        /// Beleg, zu dem die Positionen gehören
        /// </summary>
        private readonly IBeleg beleg;

        /// <summary>
        /// Enthält die Belegposition
        /// </summary>
        protected readonly List<IPosition> positionen;

        /// <summary>
        /// Set only by the constructor with the out parameter. It shares the same list object as
        /// positionen, so every change made through it shows up here too. When it is null, all
        /// positions are kept only in positionen.
        /// </summary>
        private readonly ArtikelPositionsCollection artPosCollBase;


        /// <summary>
        /// Erstellt eine neue Instanz.
        /// </summary>
        /// <param name="Beleg">Beleg, zu dem die Positionen gehören</param>
        public PositionsCollection(IBeleg Beleg)
        {
            positionen = new List<IPosition>();

            if (Beleg is null) throw new ArgumentNullException();
            beleg = Beleg;
            artPosCollBase = null;

            return;
        }

        /// <summary>
        /// Erstellt eine neue Instanz.
        /// </summary>
        /// <param name="Beleg">Beleg, zu dem die Positionen gehören</param>
        /// <param name="Artikelpositionen">Artikelpositionen des Beleges</param>
        public PositionsCollection(IBeleg Beleg, out ArtikelPositionsCollection Artikelpositionen)
        {
            // If Beleg is null, the exception is caught here. The instance then has no Beleg and
            // no article collection, and the caller gets null through the out parameter.
            positionen = new List<IPosition>();
            try
            {
                if (Beleg is null) throw new ArgumentNullException();
                beleg = Beleg;
            }
            catch (Exception e)
            {
                var x = e.Message;
                Artikelpositionen = null;
                return;
            }

            // Passing positionen itself, not a copy, is what keeps both collections on one shared
            // order of lines.
            artPosCollBase = new ArtikelPositionsCollection(beleg, positionen);
            Artikelpositionen = artPosCollBase;

            return;
        }






        /// <summary>
        /// Handgedrehtes Interface für PositionsCollection
        /// </summary>
        internal List<IPosition> Internal_Positionen => positionen;


        /// <summary>
        /// Beleg, zu dem die Positionen gehören
        /// </summary>
        public IBeleg Beleg => beleg;


        /// <summary>
        /// Gibt die gewünschte Position zurück.
        /// </summary>
        /// <param name="Index">Index der Position, die zurückgegeben werden soll.</param>
        /// <returns>geforderte Position</returns>
        public virtual IPosition this[int Index]
        {
            get => positionen[Index];
            set
            {
            }
        }






        /// <summary>
        /// Gibt die Anzahl der Positionen zurück.
        /// </summary>
        public int Count => positionen.Count;



        /// <summary>
        /// Fügt eine Position am Ende der Belegposition an.
        /// </summary>
        /// <param name="Item">anzufügende Position</param>
        /// <returns>Anzahl der Positionen nach dem Anfügen der Position</returns>
        public int Add(IPosition Item)
        {
            // Article positions must go through the article collection so that its ID indexes stay
            // in step. It also appends to the shared list, so adding here as well would give a
            // duplicate.
            if (!(artPosCollBase is null) && Item is IArtikelPosition)
            {
                return artPosCollBase.Add((IArtikelPosition) Item);
            }

            positionen.Add(Item);

            return positionen.Count;
        }

        public void AddRange(IEnumerable<IPosition> items)
        {
            foreach (var pos in items)
            {
                this.Add(pos);
            }
        }
        
        /// <summary>
        /// Löscht alle Positionen.
        /// </summary>
        public void Clear()
        {
            if (ReferenceEquals(artPosCollBase, null))
                positionen.Clear();
            else
                artPosCollBase.Clear();
        }



        /// <summary>
        /// Gibt null oder die Position mit der angegebenen ID zurück.
        /// </summary>
        /// <param name="ID">geforderte ID der Position</param>
        /// <returns>Position oder null</returns>
        public IPosition GetByID(int ID)
        {
            foreach (var pos in positionen)
            {
                if (pos.ID == ID)
                    return pos;
            }

            return null;
        }


        /// <summary>
        /// Gibt einen Enumerator über die Positionen zurück.
        /// </summary>
        /// <returns>Enumerator der Positionen</returns>
        public IEnumerator<IPosition> GetEnumerator()
        {
            return positionen.GetEnumerator();
        }




        /// <summary>
        /// Gibt die Artikelpositionscollection zurück.
        /// </summary>
        /// <returns>Artikelpositionscollection</returns>
        public ArtikelPositionsCollection GetArtikelPositionCollection()
        {
            return artPosCollBase;
        }






        /// <summary>
        /// Gibt den Index der Position zurück.
        /// </summary>
        /// <param name="Item">zu suchende Position</param>
        /// <returns>Index der gefundenen Position. Ist sie nicht enthalten -1, ist kein Beleg da -1, ist die Position null -1</returns>
        public int IndexOf(IPosition Item)
        {
            if (Item is null)
                return -1;

            // A reference match wins. Otherwise the search falls back to the first position with
            // the same ID, so a different object standing for the same line is still found.
            int Index = positionen.IndexOf(Item);
            if (Index >= 0)
                return Index;

            int id = Item.ID;
            foreach (var pos in positionen)
            {
                // Index is -1 after the failed lookup, so the first element gives 0. Example: with
                // IDs 5, 7, 9, an item with ID 7 that is not the same object returns 1.
                Index++;
                if (id == pos.ID)
                    return Index;
            }

            return -1;
        }



        /// <summary>
        /// Fügt eine Position in die PositionsCollection an der gewünschten Stelle ein.
        /// </summary>
        /// <param name="Index">gewünschter Index, an dem die Position eingetragen werden soll</param>
        /// <param name="Item">einzufügende Position</param>
        public void Insert(int Index, IPosition Item)
        {
            if (ReferenceEquals(artPosCollBase, null))
            {
                // Without an article collection there are no indexes to keep, so the shared list
                // is changed directly.
                positionen.Insert(Index, Item);
            }
            else
            {
                if (Item is IArtikelPosition)
                {
                    artPosCollBase.Insert(Index, (IArtikelPosition)Item);
                }
                else
                    positionen.Insert(Index, Item);
            }
        }


        /// <summary>
        /// Verschiebt den die Position an den angegebenen neuen Index.
        /// </summary>
        /// <param name="Item">zu verschiebende Position</param>
        /// <param name="Index">Index, wo die Position eingefügt werden soll</param>
        /// <returns>true bei Erfolg, false im Fehlerfall</returns>
        public bool MoveTo(IPosition Item, int Index)
        {
            if (!(artPosCollBase is null) && Item is IArtikelPosition)
            {
                return artPosCollBase.MoveTo((IArtikelPosition) Item, Index);
            }

            // The item is removed before it is inserted again, so Index means the final position
            // in the list without the item. Index may be at most Count - 1 here.
            if (positionen.Contains(Item))
            {
                positionen.Remove(Item);
                positionen.Insert(Index, Item);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Löscht eine Position.
        /// </summary>
        /// <param name="Item">zu löschende Position</param>
        /// <returns>true bei Erfolg, ansonsten false</returns>
        public bool Remove(IPosition Item)
        {
            if (!(artPosCollBase is null))
            {
                // Non-article positions are not indexed, so they are removed from the shared list
                // only.
                if (!(Item is IArtikelPosition))
                {
                    return positionen.Remove(Item);
                }
                return artPosCollBase.Remove((IArtikelPosition) Item);
            }

            return positionen.Remove(Item);
        }

        /// <summary>
        /// Löscht die Position mit der angegebenen ID.
        /// </summary>
        /// <param name="ID">ID der zu löschenden Position</param>
        /// <returns>true bei Erfolg, ansonsten false</returns>
        public bool RemoveID(int ID)
        {
            var pos = GetByID(ID);
            // Remove is only called when a position with this ID exists. An ID that is not found
            // gives false.
            return pos != null && Remove(pos);
        }


        /// <summary>
        /// Löscht die Position des angegebenen Index.
        /// </summary>
        /// <param name="Index">gewünschter Index</param>
        public void RemoveAt(int Index)
        {
            // Index refers to the full list of positions, including non-article lines. The same
            // index is passed on to the article collection.
            IPosition Item = positionen[Index];

            if (artPosCollBase != null && Item is IArtikelPosition)
            {
                artPosCollBase.RemoveAt(Index, (IArtikelPosition)Item);
                return;
            }

            positionen.RemoveAt(Index);
        }




        /// <summary>
        /// Löscht alle Positiinen, die dem Prädikat entsprechend.
        /// </summary>
        /// <param name="predicate">zurück geben, ob eine Position zu löschen ist</param>
        public void RemoveWhere(Predicate<IPosition> predicate)
        {
            if (artPosCollBase is null)
                positionen.RemoveAll(predicate);
            else
                foreach (var pos in positionen.FindAll(predicate))
                    Remove(pos);
        }



        /// <summary>
        /// Sortiert die Belegpositionen nach dem Vergleicher.
        /// </summary>
        /// <param name="comparison">überprüft, ob eine Position dem Vergleich entspricht</param>
        public void Sort(Comparison<IPosition> comparison)
        {
            // With manual position numbers on a document that is not GAEB, only the shared list is
            // sorted. In every other case the article collection sorts and then rebuilds its own
            // order.
            if (artPosCollBase is null || (beleg.BelegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.ManuellePositionsnummern) && !beleg.IstGaebBeleg))
                positionen.Sort(comparison);
            else
                artPosCollBase.Sort(comparison);
        }


        /// <summary>
        /// Gibt ein Array mit den Belegpositionen zurück.
        /// </summary>
        /// <returns></returns>
        public IPosition[] ToCloneArray()
        {
            // The array holds the same position objects. Changing the array does not change the
            // collection, but changing a position does.
            return (IPosition[]) this.positionen.ToArray().Clone();
        }
    }






    /// <summary>
    /// Implementiert die ArtikelPositionCollection.
    /// </summary>
    public class ArtikelPositionsCollection : IEnumerable<IArtikelPosition>
    {
        /// <summary>
        /// All members refer to the same document. Add, Insert, IndexOf, Register and UpdateItem
        /// throw when an item's Beleg ID differs.
        /// </summary>
        private readonly IBeleg beleg;
        private readonly List<IPosition> positionen;
        /// <summary>
        /// Positions with ID 0 have no key yet, so they wait here instead of in the dictionaries.
        /// Register moves them once they get an ID.
        /// </summary>
        private readonly List<IArtikelPosition> artikelpositionenID0;

        /// <summary>
        /// One index per position type, keyed by ID: B for Basis, F for Folge, X for
        /// Artikel_aus_DB. S groups SuperPositions by the alternative position number.
        /// </summary>
        private readonly ZDictionary<int, BasisArtikelPosition> dictArtPositionen_B;
        private readonly ZDictionary<int, FolgeArtikelPosition> dictArtPositionen_F;
        private readonly ZDictionary<string, SuperPosition> dictArtPositionen_S;
        private readonly ZDictionary<int, Artikel_aus_DB> dictArtPositionen_X;


        /// <summary>
        /// Enthält die Artikelpositionen.
        /// </summary>
        protected readonly List<IArtikelPosition> artikelpositionen;


        /// <summary>
        /// Erstellt eine neue Instanz.
        /// </summary>
        /// <param name="Pos">Position zur Bestimmung des Belegs</param>
        public ArtikelPositionsCollection(IPosition Pos)
        {
            if (Pos is null)
                throw new ArgumentNullException();
            beleg = Pos.Beleg;
            // A list of one element is created, so Count is always 1 and the article list and
            // indexes are filled from Pos alone.
            positionen = new List<IPosition>(new[] {Pos});

            artikelpositionen = new List<IArtikelPosition>();
            artikelpositionenID0 = new List<IArtikelPosition>();

            this.dictArtPositionen_B = new ZDictionary<int, BasisArtikelPosition>();
            this.dictArtPositionen_F = new ZDictionary<int, FolgeArtikelPosition>();
            this.dictArtPositionen_S = new ZDictionary<string, SuperPosition>();
            this.dictArtPositionen_X = new ZDictionary<int, Artikel_aus_DB>();
            // Positions with ID 0 are turned into article positions but are not put in
            // artikelpositionenID0 here, so GetByID(0) does not find them.
            if (positionen.Count > 0)
            {
                this.Pos2ArtPos();
                foreach (IArtikelPosition APos in artikelpositionen)
                {
                    if (APos.ID != 0)
                    {
                        this.Add_BF(APos);
                    }
                }
            }

            return;
        }


        /// <summary>
        /// Erstellt eine neue Instanz.
        /// </summary>
        /// <param name="Positionen">Liste der Positionen in einem Beleg</param>
        /// <param name="Beleg">Beleg, zu dem die Positionen gehören</param>
        private ArtikelPositionsCollection(List<IPosition> Positionen, IBeleg Beleg)
        {
            // This constructor only sets up empty state. The protected overload fills the indexes
            // after it has run.
            if (Beleg is null || Positionen is null) throw new ArgumentNullException();
            beleg = Beleg;
            positionen = Positionen;

            artikelpositionen = new List<IArtikelPosition>();
            artikelpositionenID0 = new List<IArtikelPosition>();

            dictArtPositionen_B = new ZDictionary<int, BasisArtikelPosition>();
            dictArtPositionen_F = new ZDictionary<int, FolgeArtikelPosition>();
            dictArtPositionen_S = new ZDictionary<string, SuperPosition>();
            dictArtPositionen_X = new ZDictionary<int, Artikel_aus_DB>();

            return;
        }


        /// <summary>
        /// Erstellt eine neue Instanz.
        /// </summary>
        /// <param name="Positionen">Liste der Positionen in einem Beleg</param>
        /// <param name="Beleg">Beleg, zu dem die Positionen gehören</param>
        protected internal ArtikelPositionsCollection(IBeleg Beleg, List<IPosition> Positionen) : this(Positionen, Beleg)
        {
            // The lists may already hold positions from a loaded document. The article view and
            // the ID indexes are rebuilt from them in list order.
            if (positionen.Count > 0)
            {
                this.Pos2ArtPos();


                foreach (IArtikelPosition APos in artikelpositionen)
                {
                    if (APos.ID != 0)
                        this.Add_BF(APos);
                }
            }
        }







        /// <summary>
        /// Beleg, zu dem die Positionen gehören
        /// </summary>
        public IBeleg Beleg => beleg;


        /// <summary>
        /// Gibt die gewünschte Position zurück.
        /// </summary>
        /// <param name="Index">Index der Position, die zurückgegeben werden soll.</param>
        /// <returns>geforderte Position</returns>
        public virtual IArtikelPosition this[int Index] => artikelpositionen[Index];


        public virtual IArtikelPosition GetAtView(int Index)
        {
            return artikelpositionen[Index];
        }


        /// <summary>
        /// Gibt eine ReadOnlyCollection zurück.
        /// </summary>
        public ReadOnlyCollection<IArtikelPosition> Items => artikelpositionen.AsReadOnly();


        [Obsolete] public bool ROCK_ME_AMADEUS => true;



        /// <summary>
        /// Gibt die Anzahl der Positionen zurück.
        /// </summary>
        public int Count => artikelpositionen.Count;






        /// <summary>
        /// Fügt eine Position am Ende der Belegposition an.
        /// </summary>
        /// <param name="Item">anzufügende Position</param>
        /// <returns>Anzahl der Positionen nach dem Anfügen der Position</returns>
        public int Add(IArtikelPosition Item)
        {
            if (beleg.ID != Item.Beleg.ID)
                throw new ArgumentException("Abweichender Beleg.");


            // Both lists are appended, so the new article line is last in the article view and in
            // the shared list, and the two orders stay the same.
            artikelpositionen.Add(Item);
            positionen.Add(Item);

            if (Item.ID == 0)
            {
                artikelpositionenID0.Add(Item);
            }
            else
            {
                this.Add_BF(Item);
            }

            // This is the count of all positions, article and other, not of article positions.
            return positionen.Count;
        }




        /// <summary>
        /// Fügt die Position in die BasisFolge-Dictionaries hinzu.
        /// </summary>
        /// <param name="APos">hinzuzufügende Position</param>
        /// <exception cref="ArgumentException"></exception>
        private void Add_BF(IArtikelPosition APos)
        {
            switch (APos)
            {
                case BasisArtikelPosition item:
                    dictArtPositionen_B.Add(APos.ID, item);
                    break;

                case FolgeArtikelPosition item:
                {
                    // In a GAEB-locked document, Folge positions with the same alternative
                    // position number are collected into one SuperPosition. The first one creates
                    // the group or takes its existing group, and later ones are added to it.
                    if (item.Beleg.IstGaebLock)
                    {
                        if (dictArtPositionen_S.TryGetValue(APos.BelegPositionsNummerAlternativ, out SuperPosition superpos))
                        {
                            superpos.Add(item);
                        }
                        else
                        {
                            if (!(item is SuperPosition))
                            {
                                if (item.GehörtZuSuperPosition is null)
                                    superpos = new SuperPosition(item);
                                else
                                    superpos = item.GehörtZuSuperPosition;
                            }
                            else
                                superpos = item as SuperPosition;
                            dictArtPositionen_S.Add(APos.BelegPositionsNummerAlternativ, superpos);
                        }
                    }

                    // The check lets a position that is already indexed, for example a
                    // SuperPosition that was entered before, be passed through again without a
                    // duplicate key.
                    if (!dictArtPositionen_F.ContainsKey(APos.ID))
                        dictArtPositionen_F.Add(APos.ID, item);
                    break;
                }

                case Artikel_aus_DB item:
                    dictArtPositionen_X.Add(APos.ID, item);
                    break;

                // Every IArtikelPosition must be one of the three known types. Any other type
                // throws, also from Contains_BF and Remove_BF.
                default:
                    throw new ArgumentException("Unbekannter Positionstyp.");
            }
        }



        /// <summary>
        /// Löscht alle Positionen.
        /// </summary>
        public void Clear()
        {
            artikelpositionen.Clear();

            artikelpositionenID0.Clear();

            dictArtPositionen_B.Clear();
            dictArtPositionen_F.Clear();
            dictArtPositionen_S.Clear();
            dictArtPositionen_X.Clear();

            // The shared list is cleared as well, so non-article positions of the document are
            // removed too.
            positionen.Clear();
        }


        /// <summary>
        /// Prüft, ob die Position in den Dicts enthalten ist.
        /// </summary>
        /// <param name="APos">zu prüfende Artikelposition</param>
        /// <returns>true bei Erfolg, ansonsten false</returns>
        /// <exception cref="ArgumentException"></exception>
        private bool Contains_BF(IArtikelPosition APos)
        {
            switch (APos)
            {
                case BasisArtikelPosition _:
                    return dictArtPositionen_B.ContainsKey(APos.ID);

                case FolgeArtikelPosition _:
                    return dictArtPositionen_F.ContainsKey(APos.ID);

                case Artikel_aus_DB _:
                    return dictArtPositionen_X.ContainsKey(APos.ID);

                default:
                    throw new ArgumentException("Unbekannter Positionstyp.");
            }
        }


        /// <summary>
        /// Gibt null oder die Position mit der angegebenen ID zurück.
        /// </summary>
        /// <param name="ID">geforderte ID der Position</param>
        /// <param name="IstBasisArtikelPosition">wenn true: ID gehört zu BasisArtikelPosition, ansonsten zu FolgeArtikelPosition</param>
        /// <returns>Position oder null</returns>
        public IArtikelPosition GetByID(int ID, bool IstBasisArtikelPosition)
        {
            // ID 0 cannot tell positions apart. The first unsaved position is returned, or null if
            // there is none.
            if (ID == 0)
            {
                if (artikelpositionenID0.Count != 0)
                {
                    return artikelpositionenID0[0];
                }

                return null;
            }

            if (IstBasisArtikelPosition)
            {
                return dictArtPositionen_B[ID];
            }

            var folgepos = dictArtPositionen_F[ID];
            // A Folge position that is not indexed directly may be a member of a group. Entries
            // with negative keys that are SuperPositions are searched first, then the groups in
            // the S index.
            if (folgepos is null)
            {
                foreach (var fid in dictArtPositionen_F.Keys)
                {
                    if (fid < 0)
                    {
                        var pos = (dictArtPositionen_F[fid] as SuperPosition)?.GetByID(ID);
                        if (pos != null)
                            return pos;
                    }
                }
                foreach (string gid in dictArtPositionen_S.Keys)
                {
                    if (gid != null)
                    {
                        var pos = dictArtPositionen_S[gid]?.GetByID(ID);
                        if (pos != null)
                            return pos;
                    }
                }
            }

            return folgepos;
        }

        #region IEnumerable Member

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        public IEnumerator<IArtikelPosition> GetEnumerator()
        {
            return artikelpositionen.GetEnumerator();
        }

        #endregion


        /// <summary>
        /// Gibt den Index der Artikelposition zurück.
        /// </summary>
        /// <param name="Item">zu suchende Artikelposition</param>
        /// <returns>Index der gefundenen Artikelposition. Ist sie nicht enthalten -1, ist kein Beleg da -1, ist die Artikelposition null -1</returns>
        public int IndexOf(IArtikelPosition Item)
        {
            if (beleg.ID != Item.Beleg.ID)
                throw new ArgumentException("Abweichender Beleg.");

            return artikelpositionen.IndexOf(Item);
        }


        /// <summary>
        /// Fügt eine Artikelposition an der angegebenen Stelle im Beleg ein.
        /// </summary>
        /// <param name="Index">Index, wo einzufügen ist</param>
        /// <param name="Item">einzufügende Position</param>
        /// <returns>Anzahl der Positionen nach dem Einfügen (Vorsicht Fehleranfällig)</returns>
        public int Insert(int Index, IArtikelPosition Item)
        {
            if (beleg.ID != Item.Beleg.ID)
                throw new ArgumentException("Abweichender Beleg.");


            if (Item.ID == 0)
            {
                artikelpositionenID0.Add(Item);
            }

            else
            {
                this.Add_BF(Item);
            }


            positionen.Insert(Index, Item);

            // The article view is rebuilt from the shared list, because Index refers to the shared
            // list and not to the article view.
            this.Pos2ArtPos();

            return positionen.Count;
        }


        /// <summary>
        /// Verschiebt den die Artikelposition an den angegebenen neuen Index.
        /// </summary>
        /// <param name="Item">zu verschiebende Position</param>
        /// <param name="Index">Index, wo die Position eingefügt werden soll</param>
        /// <returns>true bei Erfolg, false im Fehlerfall</returns>
        public bool MoveTo(IArtikelPosition Item, int Index)
        {
            // The item is removed before it is inserted again, so Index counts in the list without
            // the item. Afterwards the article view takes over the new order.
            if (positionen.Contains(Item))
            {
                positionen.Remove(Item);
                positionen.Insert(Index, Item);
                this.Pos2ArtPos();
                return true;
            }

            return false;
        }


        /// <summary>
        /// Rebuilds the article view as the article positions of the shared list, in the same
        /// order. It must run after any change to the order of positionen.
        /// </summary>
        private void Pos2ArtPos()
        {
            this.artikelpositionen.Clear();
            foreach (IPosition Pos in positionen)
            {
                if (Pos is IArtikelPosition)
                    artikelpositionen.Add(Pos as IArtikelPosition);
            }
        }




        /// <summary>
        /// Call this after a position gets its ID. A position waiting in the ID-0 list is moved
        /// into the dictionaries. An unknown, unindexed position is added in full. An already
        /// indexed position is left alone.
        /// </summary>
        public void Register(IArtikelPosition Item)
        {
            if (beleg.ID != Item.Beleg.ID)
                throw new ArgumentException("Abweichender Beleg.");

            if (Item.ID != 0)
            {
                int Index = artikelpositionenID0.IndexOf(Item);
                if (Index == -1)
                {
                    if (!this.Contains_BF(Item))
                        this.Add(Item);
                }

                else
                {
                    artikelpositionenID0.RemoveAt(Index);
                    this.Add_BF(Item);
                }
            }
        }




        /// <summary>
        /// Löscht eine ArtikelPosition.
        /// </summary>
        /// <param name="Item">zu löschende ArtikelPosition</param>
        /// <returns>true bei Erfolg, ansonsten false</returns>
        public bool Remove(IArtikelPosition Item)
        {
            if (Item is null)
                return false;
            // A position without a Beleg is accepted, so a detached position can still be removed.
            if (!((Item.Beleg is null) || (beleg.ID == Item.Beleg.ID)))
                throw new ArgumentException("Abweichender Beleg.");

            bool res = false;
            try
            {
                // If reading the ID throws, the position is treated as one without a key and is
                // looked for only in the ID-0 list.
                var x = Item.ID;
            }
            catch
            {
                res = true;
            }

            // The single & makes all three removals run even when one fails. The result is true
            // only if the position was found in all three places.
            return (res ? artikelpositionenID0.Remove(Item) : this.Remove_BF(Item)) & artikelpositionen.Remove(Item) &
                   this.positionen.Remove(Item);
        }


        /// <summary>
        /// Entfernt Post aus den Dictionaries, wenn vorhanden.
        /// </summary>
        /// <param name="APos">zu löschende Artikelposition</param>
        /// <returns>true bei Erfolg, ansonsten false</returns>
        /// <exception cref="ArgumentException"></exception>
        private bool Remove_BF(IArtikelPosition APos)
        {
            switch (APos)
            {
                case BasisArtikelPosition _:
                    return dictArtPositionen_B.Remove(APos.ID);

                case FolgeArtikelPosition _:
                {
                    // Falls Mitglied bestehender SuperPosition, diese nicht auflösen!
                    if (APos.SuperPosTag == 0)
                    {
                        // The position number is taken out of its GAEB group. When the group
                        // becomes empty, it is dropped from the S index so a new group can start
                        // under that number.
                        if ((APos.Beleg?.IstGaebLock ?? false) && dictArtPositionen_S.Count > 0)
                        {
                            if (dictArtPositionen_S.TryGetValue(APos.BelegPositionsNummerAlternativ, out SuperPosition spos))
                            {
                                spos.Remove(APos.ID);
                                if (spos.Count == 0)
                                    dictArtPositionen_S.Remove(APos.BelegPositionsNummerAlternativ);
                            }
                        }
                    }

                    return dictArtPositionen_F.Remove(APos.ID);
                }

                case Artikel_aus_DB _:
                    return dictArtPositionen_X.Remove(APos.ID);

                default:
                    throw new ArgumentException("Unbekannter Positionstyp.");
            }
        }

        /// <summary>
        /// Löscht die Position des angegebenen Index.
        /// </summary>
        /// <param name="Index">gewünschter Index</param>
        public void RemoveAt(int Index)
        {
            // Index counts in the full list. A non-article position at that index throws instead
            // of being removed.
            if (!(positionen[Index] is IArtikelPosition Item))
                throw new IndexOutOfRangeException();

            positionen.RemoveAt(Index);
            artikelpositionen.Remove(Item);
            if (Item.ID == 0)
            {
                artikelpositionenID0.Remove(Item);
            }
            else
            {
                Remove_BF(Item);
            }
        }


        /// <summary>
        /// Index must point at Item in the shared list; the two are not checked against each other.
        /// Nothing is removed when Item has no Beleg.
        /// </summary>
        public void RemoveAt(int Index, IArtikelPosition Item)
        {
            if (Item is null)
                throw new ArgumentNullException();
            if (!(Item.Beleg is null))
            {
                if (beleg.ID != Item.Beleg.ID)
                    throw new ArgumentException("Abweichender Beleg.");
                positionen.RemoveAt(Index);
                artikelpositionen.Remove(Item);
                if (Item.ID == 0)
                {
                    artikelpositionenID0.Remove(Item);
                }
                else
                {
                    Remove_BF(Item);
                }
            }
        }



        /// <summary>
        /// Löscht die Position mit der angegebenen ID.
        /// </summary>
        /// <param name="ID">ID der zu löschenden Position</param>
        /// <param name="IstBasisArtikelPosition">wenn true: ID gehört zu BasisArtikelPosition, ansonsten zu FolgeArtikelPosition</param>
        /// <returns>true bei Erfolg, ansonsten false</returns>
        public bool RemoveID(int ID, bool IstBasisArtikelPosition)
        {
            IArtikelPosition Item = null;
            // ID 0 removes the oldest unsaved position, in the same way GetByID(0) finds it.
            if (ID == 0)
            {
                if (artikelpositionenID0.Count > 0)
                {
                    Item = artikelpositionenID0[0];
                    artikelpositionenID0.RemoveAt(0);
                }
            }
            else
            {
                // As soon as the X index holds any entry, IDs are looked up only there and the
                // flag IstBasisArtikelPosition is ignored.
                if (this.dictArtPositionen_X.Count == 0)
                {
                    if (IstBasisArtikelPosition)
                    {
                        if (dictArtPositionen_B.TryGetValue(ID, out var bpos))
                        {
                            dictArtPositionen_B.Remove(bpos.ID);
                            Item = bpos;
                        }
                    }
                    else
                    {
                        if (dictArtPositionen_F.TryGetValue(ID, out var fpos))
                        {
                            dictArtPositionen_F.Remove(fpos.ID);
                            Item = fpos;
                        }
                    }
                }
                else
                {
                    if (dictArtPositionen_X.TryGetValue(ID, out var xpos))
                    {
                        dictArtPositionen_X.Remove(xpos.ID);
                        Item = xpos;
                    }
                }
            }

            // The & makes both removals run. A position that was not found in the index gives
            // false without changing any list.
            return Item != null && artikelpositionen.Remove(Item) & this.positionen.Remove(Item);
        }


        /// <summary>
        /// Sortiert die Belegpositionen nach dem Vergleicher.
        /// </summary>
        /// <param name="comparison">überprüft, ob eine Position dem Vergleich entspricht</param>
        public void Sort(Comparison<IPosition> comparison)
        {
            // The comparison covers all positions, article or not. The article view then takes
            // over the sorted order.
            this.positionen.Sort(comparison);
            this.Pos2ArtPos();
        }


        /// <summary>
        /// Gibt ein Array mit den Belegpositionen zurück.
        /// </summary>
        /// <returns></returns>
        public IArtikelPosition[] ToCloneArray()
        {
            var x = new IArtikelPosition[artikelpositionen.Count];
            artikelpositionen.CopyTo(x, 0);
            return x;
        }




        /// <summary>
        /// Ersetzt die Position mit der ID mit der übergebenen Position.
        /// </summary>
        /// <param name="ID">ID, zu die zu ersetzende Position</param>
        /// <param name="Item">einzufügende Position</param>
        internal void UpdateItem(int ID, IArtikelPosition Item)
        {
            if (beleg.ID != Item.Beleg.ID)
                throw new ArgumentException("Abweichender Beleg.");

            IArtikelPosition artpos = null;
            switch (Item)
            {
                case BasisArtikelPosition _:
                    {
                        if (dictArtPositionen_B.TryGetValue(ID, out var bpos))
                        {
                            dictArtPositionen_B.Remove(ID);
                            dictArtPositionen_B[Item.ID] = (BasisArtikelPosition)Item;
                            artpos = bpos;
                        }

                        break;
                    }

                case FolgeArtikelPosition _:
                    {
                        if (dictArtPositionen_F.TryGetValue(ID, out var fpos))
                        {
                            dictArtPositionen_F.Remove(ID);
                            dictArtPositionen_F[Item.ID] = (FolgeArtikelPosition)Item;
                            artpos = fpos;
                        }

                        break;
                    }

                case Artikel_aus_DB _:
                    {
                        if (dictArtPositionen_X.TryGetValue(ID, out var xpos))
                        {
                            dictArtPositionen_X.Remove(ID);
                            dictArtPositionen_X[Item.ID] = (Artikel_aus_DB)Item;
                            artpos = xpos;
                        }

                        break;
                    }

                default:
                    throw new ArgumentException("Unbekannter Positionstyp.");
            }

            if (artpos != null)
            {
                // The new item takes the exact slot of the old one in both lists, so the order
                // does not change.
                artikelpositionen[artikelpositionen.IndexOf(artpos)] = Item;
                this.positionen[this.positionen.IndexOf(artpos)] = Item;
            }
        }
    }



    /// <summary>
    /// entsprechend der Modusangabe erhält man eine gefilterte Liste der Belegpositionen
    /// </summary>
    public class PosViewCollection : PositionsCollection
    {

        public PosViewCollection(IBeleg Beleg) : base(Beleg) { return; }

        public PosViewCollection(IBeleg Beleg, out ArtikelPositionsCollection Artikelpositionen) : base(Beleg, out Artikelpositionen) { return; }

        /// <summary>
        /// Gibt die Anzahl der Positionen in der gefilterten Ansicht zurück.
        /// </summary>
        public new int Count => positionen.FindAll(PosViewCollectionEx.FindAll_Super).Count;

        /// <summary>
        /// Gibt die gewünschte Position zurück.
        /// </summary>
        /// <param name="Index">Index der Position, die zurückgegeben werden soll.</param>
        /// <returns>geforderte Position</returns>
        public override IPosition this[int Index]
        {
            // Each access filters the whole list again. The index counts only positions whose
            // SuperPosTag is zero or less.
            get => positionen.FindAll(PosViewCollectionEx.FindAll_Super)[Index];
            set
            {
            }
        }
    }


    /// <summary>
    /// entsprechend der Modusangabe erhält man eine gefilterte Liste der Belegpositionen
    /// </summary>
    public class PosViewCollectionEx
    {
        private readonly PositionsCollection collection;
        private readonly SuperPosTagEnum modus;

        public PosViewCollectionEx(PositionsCollection Collection, SuperPosTagEnum Modus = SuperPosTagEnum.Standard)
        {
            modus = Modus;
            collection = Collection;
        }




        /// <summary>
        /// Each access returns a new filtered copy. Changes to that copy do not reach the
        /// underlying collection.
        /// </summary>
        private List<IPosition> liste
        {
            get
            {
                switch (modus)
                {
                    case SuperPosTagEnum.SuperPos:
                        return collection.Internal_Positionen.FindAll(FindAll_Super);
                    
                    case SuperPosTagEnum.Standard:
                        return collection.Internal_Positionen.FindAll(FindAll_Std);

                    default:
                        return collection.Internal_Positionen.FindAll(FindAll_PartOfSuperPos);
                }
            }
        }


        public IPosition this[int Index] => liste[Index];


        public int Count => liste.Count;


        public static bool FindAll_PartOfSuperPos(IPosition Pos)
        {
            return Pos.SuperPosTag == SuperPosTagEnum.PartOfSuperPos;
        }


        /// <summary>
        /// Standard view: every tag that is not negative.
        /// </summary>
        public static bool FindAll_Std(IPosition Pos)
        {
            return (int)Pos.SuperPosTag >= 0;
        }


        /// <summary>
        /// Group view: every tag that is not positive. Tag 0 shows up in both this view and the
        /// standard view.
        /// </summary>
        public static bool FindAll_Super(IPosition Pos)
        {
            return (int)Pos.SuperPosTag <= 0;
        }




        public void Add(IPosition Item) => collection.Add(Item);
        public int IndexOf(IPosition Item) => this.liste.IndexOf(Item);
        public void Insert(int Index, IPosition Item)
        {
            // Index counts in the full list of positions, not in the filtered view.
            this.collection.Internal_Positionen.Insert(Index, Item);
        }

        public bool MoveTo(IPosition Item, int Index)
        {
            if (this.liste.Contains(Item))
            {
                return this.collection.MoveTo(Item, Index);
            }

            return false;
        }
        /// <summary>
        /// Removes straight from the shared list, without going through the article collection's
        /// indexes.
        /// </summary>
        public bool Remove(IPosition Item) => this.collection.Internal_Positionen.Remove(Item);
    }


    /// <summary>
    /// Artikelpositionen, deren Indexer über die Ansicht zugreift.
    /// </summary>
    public class ArtPosViewCollection : ArtikelPositionsCollection
    {
        protected internal ArtPosViewCollection(IBeleg Beleg, List<IPosition> Positionen) : base(Beleg, Positionen) { return; }


        /// <summary>
        /// Reaches the article list through GetAtView, which a subclass can override.
        /// </summary>
        public override IArtikelPosition this[int Index] => this.GetAtView(Index);
    }
}
