/*
 * Presents several FolgeArtikelPosition parts, keyed by part ID in positionen, as one aggregate
 * position. Most scalar getters forward to the first part, either directly or by reflection on the
 * calling member's name. Quantity and amount getters sum the same-named property over all parts.
 * The constructors, Add and Remove link and tag parts, and Add and Remove also call ResetAllValues
 * so memoised values are rebuilt. A static helper reads a service date by walking predecessor
 * purchase lines in SQL.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Gebindeverwaltung;
using WaWi.Artikel.Kundenkatalog;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Serials;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WaWi.Stückliste;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using FiBuModul.Kostenstelle;
using FiBuModul.Steuerschlüssel;
using ProjektModul;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WaWi.Belege.Base
{
    /// <summary>
    /// The class derives from FolgeArtikelPosition and also holds FolgeArtikelPosition parts, so
    /// every override here must answer from the parts rather than from inherited state. Add refuses
    /// another SuperPosition as a part, which keeps the forwarding one level deep. The constructors
    /// do not make that check.
    /// </summary>
    public class SuperPosition : FolgeArtikelPosition, IArtikelPosition
    {
        /// <summary>
        /// Maps each public property name of FolgeArtikelPosition to its PropertyInfo. It is shared
        /// by all instances and filled once before first use. Because each PropertyInfo comes from
        /// the base type, GetValue on a part runs that part's own override of the getter. A name
        /// that is not a property makes the indexer throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, PropertyInfo> dictPropInfos;

        /// <summary>
        /// Per-instance cache of decimals keyed by member name. SumDecimal writes each computed sum
        /// here, and SetCachedDecimal stores the values passed to the Ab2ReMenge setter.
        /// ResetAllValues empties it.
        /// </summary>
        private readonly ZDictionary<string, decimal> dictPropValuesDecimal = new ZDictionary<string, decimal>();
        /// <summary>
        /// Per-instance cache of objects. GetPositionsCollection keeps its built collection here
        /// under the key PositionsCollection until ResetAllValues empties the cache.
        /// </summary>
        private readonly ZDictionary<string, object> dictPropValuesObject = new ZDictionary<string, object>();
        /// <summary>
        /// Integer cache, emptied together with the other two by ResetAllValues and searched last
        /// by ResetValue.
        /// </summary>
        private readonly ZDictionary<string, int?> dictPropValuesInt32 = new ZDictionary<string, int?>();

        /// <summary>
        /// Shared by all instances. Outside the static constructor it is read and decremented only
        /// inside the lock on locker, so the first instance receives ID 0, the next -1, and so on.
        /// </summary>
        private static int counter;
        /// <summary>
        /// Lock object created in the static constructor and taken by the private constructor while
        /// it draws the next ID.
        /// </summary>
        private static readonly object locker;

        /// <summary>
        /// Memo of the first part's Beleg. The Beleg getter fills it lazily and ResetAllValues
        /// clears it, so after a change to the parts the next read looks again.
        /// </summary>
        private IBeleg beleg_;
        /// <summary>
        /// First sets this on its first access and ResetAllValues clears it. First uses it only to
        /// choose which branch to take.
        /// </summary>
        private FolgeArtikelPosition position_;
        /// <summary>
        /// Parts keyed by their own ID. Enumeration order decides which part First returns, what
        /// IndexOf reports and in which order TempÜberführungsMenge hands out shares. Only the
        /// constructors assign it. Every other change goes through Add, Remove, Delete or Recyler.
        /// </summary>
        private readonly ZDictionary<int, FolgeArtikelPosition> positionen;
        /// <summary>
        /// Sums one named property over a value collection. For each part the PropertyInfo is
        /// looked up in dictPropInfos, the value is read and unboxed to decimal, and LINQ Sum adds
        /// the values. Unboxing any type other than decimal throws InvalidCastException. Example:
        /// parts with Menge 10 and 5 give 15.
        /// </summary>
        private readonly Func<Dictionary<int, FolgeArtikelPosition>.ValueCollection, string, decimal> funcSumDecimal =

            (collection, propName) => collection.Sum(pos => (decimal)dictPropInfos[propName].GetValue(pos));

        /// <summary>
        /// Document remembered for an emptied set. It is filled by the first Beleg read while parts
        /// exist, and by RefreshCache before the last part leaves. ResetAllValues does not clear
        /// it, so it survives Add and Remove.
        /// </summary>
        private IBeleg cache_Beleg;
        /// <summary>
        /// Selection state of the set itself. Markiert reads and writes it without touching any
        /// part.
        /// </summary>
        private bool markiert;

        /// <summary>
        /// Assigned once by the private constructor from counter. Both public constructors chain to
        /// it, so each instance gets its own ID.
        /// </summary>
        private readonly int id;
        /// <summary>
        /// Partner of cache_Beleg for BelegPositionsNummerAlternativ and filled by the same rules.
        /// ResetAllValues likewise leaves it alone.
        /// </summary>
        private string cache_BelegPositionsNummerAlternativ;

        /// <summary>
        /// Caches every public property of FolgeArtikelPosition by name. The reflection helpers
        /// below look up their values through this map.
        /// </summary>
        static SuperPosition()
        {
            dictPropInfos = new Dictionary<string, PropertyInfo>();
            counter = 0;
            locker = new object();

            // GetProperties returns public properties including inherited ones. Dictionary.Add
            // throws on a repeated name, which would make this type initializer fail, and every
            // later use of SuperPosition would then throw TypeInitializationException.
            foreach (var prop in typeof(FolgeArtikelPosition).GetProperties())
            {
                dictPropInfos.Add(prop.Name, prop);
            }
        }

        /// <summary>
        /// IDs count down from 0 (0, -1, -2, ...). The lock keeps concurrent constructions from
        /// getting the same ID. Such IDs can be told apart from the IDs of the parts, which key
        /// positionen.
        /// </summary>
        private SuperPosition()
        {
            lock (locker)
            {
                id = counter--;
            }
        }

        /// <summary>
        /// Like Add, this links the part to this set and tags it, but performs none of Add's null
        /// or duplicate checks.
        /// </summary>
        public SuperPosition(FolgeArtikelPosition Fap)
            : this()
        {
            var list = new ZDictionary<int, FolgeArtikelPosition>();
            // A null argument fails here with NullReferenceException, before positionen is
            // assigned or anything is linked.
            list.Add(Fap.ID, Fap);
            positionen = list;

            Fap.GehörtZuSuperPosition = this;
            Fap.SuperPosTag = SuperPosTagEnum.PartOfSuperPos;
        }

        /// <summary>
        /// An empty list yields an empty set, for which Leer is true. A duplicate ID throws from
        /// Dictionary.Add.
        /// </summary>
        public SuperPosition(IEnumerable<FolgeArtikelPosition> Liste)
            : this()
        {
            positionen = new ZDictionary<int, FolgeArtikelPosition>();
            foreach (var item in Liste)
            {
                // If an ID repeats, the parts processed before it are already linked and tagged to
                // this instance when the exception leaves the constructor. A null entry or a null
                // Liste throws NullReferenceException at the same kind of point.
                positionen.Add(item.ID, item);
                item.GehörtZuSuperPosition = this;
                item.SuperPosTag = SuperPosTagEnum.PartOfSuperPos;
            }
        }

        #region Override

        public override List<ArtikelObjekt> listPositionsCache
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public override ArtikelDruckAnsicht ArtikelDruckAnsicht
        {
            get
            {
                // Most getters in this region follow one pattern. The value comes from the first
                // part alone, and the null-conditional access together with ?? gives a constant
                // fallback, or null, when the set has no parts. Parts that differ in such a
                // property are therefore shown with the first part's value.
                return First?.ArtikelDruckAnsicht ?? ArtikelDruckAnsicht.GetByID(0);
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public override AlternativPosition AlternativPosition
        {
            get
            {
                return First?.AlternativPosition ?? AlternativPosition.Normal;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override IArtikelPosition VorgängerPosition
        {
            get
            {
                return First?.VorgängerPosition;
            }
        }

        public override PositionsTyp PositionsTyp
        {
            // PositionsTyp here and Positionstyp further down differ only in letter case. Both
            // read the first part and fall back to MetaPosition on an empty set.
            get { return First?.PositionsTyp ?? PositionsTyp.MetaPosition; }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Once the last part is gone, the getter returns the document remembered in cache_Beleg,
        /// so a set that has become empty still knows which document it belongs to.
        /// </summary>
        public override IBeleg Beleg
        {
            get
            {
                if (positionen.Count == 0)
                    return cache_Beleg;

                // beleg_ keeps whatever First?.Beleg returned. If that was null, the lookup is
                // repeated on every read until a document appears.
                var result = beleg_ ?? (beleg_ = First?.Beleg);

                // Only the first read while parts exist fills cache_Beleg. Later reads leave it
                // alone, even if the first part changes, until RefreshCache replaces it.
                if (cache_Beleg == null && positionen.Count > 0)
                    cache_Beleg = result;

                return result;
            }
        }

        public override ChargenBehandlung ChargenBehandlung
        {
            get
            {
                return First?.ChargenBehandlung ?? ChargenBehandlung.Keine;
            }
        }

        public override ChargenNrVerw ChargenNrVerw
        {
            get
            {
                return First?.ChargenNrVerw ?? ChargenNrVerw.Keine;
            }
        }

        public override ChargenNrVerw ChargenNrVerwOhneArtikelLaden
        {
            get
            {
                return First?.ChargenNrVerwOhneArtikelLaden ?? ChargenNrVerw.Keine;
            }

            set
            {
                // Writes only to the first part. Other parts keep their value, and an empty set
                // ignores the assignment.
                if (First != null)
                    First.ChargenNrVerwOhneArtikelLaden = value;
            }
        }

        public override SerialBehandlung SerialBehandlung
        {
            get
            {
                return First?.SerialBehandlung ?? SerialBehandlung.Keine;
            }
        }

        public override SerienNrVerw SerienNrVerw
        {
            get
            {
                return First?.SerienNrVerw ?? SerienNrVerw.Keine;
            }
        }

        public override SerienNrVerw SerienNrVerwOhneArtikelLaden
        {
            get
            {
                return First?.SerienNrVerwOhneArtikelLaden ?? SerienNrVerw.Keine;
            }

            set
            {
                // As with ChargenNrVerwOhneArtikelLaden, only the first part is written, and
                // nothing happens on an empty set.
                if (First != null)
                    First.SerienNrVerwOhneArtikelLaden = value;
            }
        }

        public override ZeichnungsnummerBehandlung ZeichnungsnummerBehandlung
        {
            get
            {
                return First?.ZeichnungsnummerBehandlung ?? ZeichnungsnummerBehandlung.Keine;
            }
        }

        public override ZeichnungsNrVerw ZeichnungsNrVerw
        {
            get
            {
                return First?.ZeichnungsNrVerw ?? ZeichnungsNrVerw.Keine;
            }
        }

        public override IDatensatz LagerführungsDatensatz
        {
            get
            {
                return First?.LagerführungsDatensatz;
            }
        }

        public override Variante Artikel
        {
            get
            {
                return First?.Artikel;
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public override Basisartikel BasisArtikel
        {
            get
            {
                return First?.BasisArtikel;
            }
        }

        /// <summary>
        /// Returns null for ID 0. Any other ID that is not present is passed on to the dictionary
        /// indexer, and what that does lies with ZDictionary.
        /// </summary>
        public IArtikelPosition GetByID(int ID)
        {
            return (ID != 0) ? positionen[ID] : null;
        }

        public override VDAverwendungsschlüssel VDAverwSchl
        {
            get
            {
                return First?.VDAverwSchl ?? VDAverwendungsschlüssel.Serie;
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public override WaWiEinheit WaWiEinheit
        {
            get
            {
                return First?.WaWiEinheit ?? WaWiEinheit.StandardEinheit;
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public override ReadOnlyCollection<Lagerplanung> Lagerplanungen
        {
            get
            {
                return First?.Lagerplanungen;
            }
        }

        public override PositionsTyp Positionstyp
        {
            get
            {
                return First?.Positionstyp ?? PositionsTyp.MetaPosition;
            }
        }

        public override IArtikelPosition VerknuepftePosition
        {
            get
            {
                return First?.VerknuepftePosition;
            }
        }

        public override BasisArtikelPosition BestellungsPosition
        {
            get
            {
                return First?.BestellungsPosition;
            }
        }

        /// <summary>
        /// Returns the first part in dictionary order, or null when there are no parts. position_
        /// only records that the first part has been accessed. Each access still reads positionen
        /// again, so the result follows changes to the set of parts.
        /// </summary>
        internal FolgeArtikelPosition First
        {
            get
            {
                if (position_ != null)
                    return positionen.Values.First();

                if (positionen.Values.Count > 0)
                {
                    return position_ = position_ ?? positionen.Values.First();
                }
                return null;
            }
        }

        public override IPositionsObjektCollection EinzelObjekte
        {
            get
            {
                return First?.EinzelObjekte;
            }
        }

        public override IKontoInterface FiBuKonto
        {
            get
            {
                return First?.FiBuKonto;
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public override IKontoInterface Sammelkonto
        {
            get
            {
                return First?.Sammelkonto;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override IKontoInterface SammelkontoEK
        {
            get
            {
                return First?.SammelkontoEK;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override IKontoInterface SammelkontoVK
        {
            get
            {
                return First?.SammelkontoVK;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override ExportType StücklistenImportType
        {
            get
            {
                return First?.StücklistenImportType ?? ExportType.Undefiniert;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override Vertreter Vertreter1
        {
            get
            {
                return First?.Vertreter1;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override Vertreter Vertreter2
        {
            get
            {
                return First?.Vertreter2;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override Stückliste.Stückliste Stückliste
        {
            get
            {
                return First?.Stückliste;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override Kundenkatalog Kundenartikel
        {
            get
            {
                return First?.Kundenartikel;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override Lieferantenkatalog Lieferantenartikel
        {
            get
            {
                return First?.Lieferantenartikel;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override WertEinheit GewichtEinzel
        {
            get
            {
                return First?.GewichtEinzel;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override WertEinheit GewichtGesamt
        {
            get
            {
                return First?.GewichtGesamt;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override LagerPlatz Ausgangslager
        {
            get
            {
                return First?.Ausgangslager;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override LagerPlatz ZielLager
        {
            get
            {
                return First?.ZielLager;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override ZephirDate FälligkeitsDatumBestätigt
        {
            get
            {
                return First?.FälligkeitsDatumBestätigt;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override ZephirDate FälligkeitsDatum
        {
            get
            {
                return First?.FälligkeitsDatum;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override ZephirDate FälligkeitsDatum2
        {
            get
            {
                return First?.FälligkeitsDatum2;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override ZephirDate MappedLieferfrist
        {
            get
            {
                return First?.MappedLieferfrist;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override Lieferanschrift Lieferanschrift
        {
            get
            {
                return First?.Lieferanschrift;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override Geschäftspartner.Geschäftspartner ZugeordneterGeschäftspartner
        {
            get
            {
                return First?.ZugeordneterGeschäftspartner;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override Projekt Projekt
        {
            get
            {
                return First?.Projekt;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override Kostenstelle Kostenstelle
        {
            get
            {
                return First?.Kostenstelle;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override Kostenstelle Kostenträger
        {
            get
            {
                return First?.Kostenträger;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override Steuerschlüssel QStSchlüsselGewinn
        {
            get
            {
                return First?.QStSchlüsselGewinn;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override Steuerschlüssel QStSchlüsselGwSt
        {
            get
            {
                return First?.QStSchlüsselGwSt;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override Steuerschlüssel QStSchlüsselMwSt
        {
            get
            {
                return First?.QStSchlüsselMwSt;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override Steuerschlüssel Steuerschlüssel
        {
            get
            {
                return First?.Steuerschlüssel;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        #endregion Override

        /// <summary>
        /// Gibt an ob die Superposition aufgelöst werden muss, da nur ein FolgeArtikelPos vorhanden ist.
        /// </summary>
        public bool Auflösen
        {
            // True for one part or none, which is when the set has to be dissolved.
            get
            {
                return positionen.Count < 2;
            }
        }

        public override bool BelegGeladen
        {
            get
            {
                // The boolean flags below that call First_B read the same-named property from the
                // first part by reflection and give false on an empty set. Each of these member
                // names must exist as a bool property of FolgeArtikelPosition.
                return First_B();
            }
        }

        public override bool Bestandsführung
        {
            get
            {
                return First_B();
            }
        }

        public override bool bEkVkEinheitenUnterschiedlich
        {
            get
            {
                return First_B();
            }
        }

        public override bool bFaktorLagerZuEk
        {
            get
            {
                return First_B();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool bLieferantenartikelMitBasisartikelVerkauf
        {
            get
            {
                return First_B();
            }
        }

        public override bool bVerkaufseinheitAusgewählt
        {
            get
            {
                return First_B();
            }
        }

        public override bool Direktlieferung
        {
            get
            {
                return First_B();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool Einkaufbedarfsliste
        {
            get
            {
                return First_B();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool EinkaufKonsignation
        {
            get
            {
                return First_B();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool EinlagerungErzeugen
        {
            get
            {
                return First_B();
            }
        }

        public bool FolgePositionsTypIstRechnung
        {
            get
            {
                // The inherited implementation evaluates this on the set itself, not on a part,
                // unlike the First_B flags around it.
                return (base.FolgePositionsTypIstRechnung);
            }
        }

        public override bool HatFolgeposition
        {
            get
            {
                return First_B();
            }
        }

        public override bool IstDirektartikel
        {
            get
            {
                return First_B();
            }
        }

        public override bool IstFix
        {
            get
            {
                return First_B();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool IstRetourePos
        {
            get
            {
                return First_B();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool IstSuperPosition
        {
            get
            {
                // Constant true, independent of how many parts the set holds, including none.
                return true;
            }
        }

        public override bool KonditionsArtikel
        {
            get
            {
                return First_B();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool Lagerbebucht
        {
            get
            {
                return First_B();
            }
        }

        public override bool LebenslaufErzeugen
        {
            get
            {
                return First_B();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool Leer
        {
            get
            {
                // True only with no parts. Auflösen is also true with exactly one part.
                return positionen.Count == 0;
            }
        }

        public override bool Markiert
        {
            get
            {
                // Kept on the set only. Marking the aggregate marks none of its parts.
                return markiert;
            }

            set
            {
                markiert = value;
            }
        }

        public override bool PositionReservieren
        {
            get
            {
                return First_B();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool PositionsCache
        {
            get
            {
                return First_B();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool Provisionierbar
        {
            get
            {
                return First_B();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool RohstoffpreisAbfragen
        {
            get
            {
                return First_B();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool RüstscheinErzeugen
        {
            get
            {
                return First_B();
            }
        }

        public override bool Skontierbar
        {
            get
            {
                return First_B();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool TeilabrufZulässig
        {
            get
            {
                // Reads the first part directly rather than through First_B. The result is the
                // same property value, and an empty set gives false.
                return First?.TeilabrufZulässig ?? false;
            }
        }

        public override bool VerkaufKonsignation
        {
            get
            {
                return First_B();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool WirdGelöscht
        {
            get
            {
                // Constant false and not taken from the parts, even while Delete is running on
                // them.
                return false;
            }
        }

        public override byte TeilsummenZugehörigkeit
        {
            get
            {
                // The first part's value, or 0 on an empty set.
                return First?.TeilsummenZugehörigkeit ?? 0;
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The setter writes only to the local cache. The getter ignores that cache and returns the
        /// fresh sum from the parts again.
        /// </summary>
        public override decimal Ab2ReMenge
        {
            get
            {
                return SumDecimal();
            }
            set
            {
                SetCachedDecimal(value);
            }
        }

        public override decimal AbgerufeneMenge
        {
            get
            {
                // Quantities and totals that call SumDecimal add up the same-named property of all
                // parts. Unit values such as prices, factors and discounts call First_D and come
                // from the first part only. Example: parts with Menge 3 and 2 and EinzelPreis 5
                // and 6 report Menge 5 but EinzelPreis 5.
                return SumDecimal();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal Abschlagsmenge
        {
            get
            {
                return SumDecimal();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal EinheitUmrechnungsFaktor
        {
            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal EinheitUmrechnungsFaktorZurAnzeige
        {
            get
            {
                // The argument to First_D is the value returned when there are no parts. Most
                // callers pass zero, while MengeProPreis and QStGewinnBetrag pass one.
                return First_D(decimal.Zero);
            }
        }

        public override decimal EinheitUmrechnungsFaktorZurBerechnung
        {
            get
            {
                return First_D(decimal.Zero);
            }
        }

        public override decimal EinzelNettoEKP
        {
            get
            {
                return First_D(decimal.Zero);
            }
        }

        public override decimal EinzelPreis
        {
            get
            {
                return First_D(decimal.Zero);
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal EinzelPreisBrutto
        {
            get
            {
                return First_D(decimal.Zero);
            }
        }

        public override decimal EinzelPreisInEinkaufsEinheit
        {
            get
            {
                return First_D(decimal.Zero);
            }
        }

        public override decimal EinzelPreisInEinkaufsEinheitBrutto
        {
            get
            {
                return First_D(decimal.Zero);
            }
        }

        public override decimal EinzelPreisInEinkaufsEinheitNetto
        {
            get
            {
                return First_D(decimal.Zero);
            }
        }

        public override decimal EinzelPreisNetto
        {
            get
            {
                return First_D(decimal.Zero);
            }
        }

        public override decimal EinzelPreisNettoNachRabatt
        {
            get
            {
                return First_D(decimal.Zero);
            }
        }

        public override decimal EKP
        {
            get
            {
                return First_D(decimal.Zero);
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal FaktorEkZuLagerZurAnzeige
        {
            get
            {
                return First_D(decimal.Zero);
            }
        }

        public override decimal FaktorEkZuLagerZurBerechnung
        {
            get
            {
                return First_D(decimal.Zero);
            }
        }

        public override decimal GesamtPreis
        {
            get
            {
                // The sum of each part's own GesamtPreis, not the summed Menge times the first
                // part's EinzelPreis. In the example above, if each part's total is its Menge
                // times its EinzelPreis, this gives 15 + 12 = 27, whereas 5 × 5 would be 25.
                return SumDecimal();
            }
        }

        public override decimal GesamtPreisBrutto
        {
            get
            {
                return SumDecimal();
            }
        }

        public override decimal GesamtPreisNetto
        {
            get
            {
                return SumDecimal();
            }
        }

        public override decimal InRechnung
        {
            get
            {
                return SumDecimal();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal Lieferantenrabatt
        {
            get
            {
                return First_D(decimal.Zero);
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal Marge
        {
            get
            {
                return SumDecimal();
            }
        }

        public override decimal MaxMenge
        {
            get
            {
                return First_D(decimal.Zero);
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal Menge
        {
            get
            {
                return SumDecimal();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal PosMengeImHB
        {
            get
            {
                return SumDecimal();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal MengeProPreis
        {
            get
            {
                return First_D(decimal.One);
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal QStGesamtBetrag
        {
            get
            {
                return First_D(decimal.Zero);
            }
        }

        public override decimal QStGewinnBetrag
        {
            get
            {
                return First_D(decimal.One);
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal QStGwStBetrag
        {
            get
            {
                return First_D(decimal.Zero);
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal QStMwStBetrag
        {
            get
            {
                return First_D(decimal.Zero);
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal Rabatt
        {
            get
            {
                return First_D(decimal.Zero);
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal RabattAbsolutEinzelPreis
        {
            get
            {
                return First_D(decimal.Zero);
            }
        }

        public override decimal RabattAbsolutGesamtPreis
        {
            get
            {
                return First_D(decimal.Zero);
            }
        }

        public override decimal RetoureMenge
        {
            get
            {
                return SumDecimal();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal Rohertrag
        {
            get
            {
                return SumDecimal();
            }
        }

        public override decimal RundungsMengeEkZuLagerRückgerechnet
        {
            get
            {
                return First_D(decimal.Zero);
            }
        }

        public override decimal Steuerbetrag
        {
            get
            {
                return SumDecimal();
            }
        }

        /// <summary>
        /// With Folgebelege2ABR set, this is the summed InRechnung minus the summed Ab2ReMenge.
        /// Otherwise it is the summed Menge minus InRechnung when ABR2SRE is set, and 0 when it is
        /// not.
        /// </summary>
        public override decimal Folge2ABR2SRE_Rest
        {
            get
            {
                if (Folgebelege2ABR)
                    return InRechnung - Ab2ReMenge;
                // Folgebelege2ABR and ABR2SRE are not overridden here, so the inherited members
                // decide the branch on the set itself. Example with only ABR2SRE set: Menge 10 + 5
                // and InRechnung 4 + 0 give 15 − 4 = 11.
                return ABR2SRE ? (Menge - InRechnung) : decimal.Zero;
            }
        }

        public override decimal TempÜberführungsMenge
        {
            get
            {
                return SumDecimal();
            }

            // Spreads the value over the parts in dictionary order and fills each part up to its
            // limit before moving to the next. The limit is the smaller of Menge minus
            // AbgerufeneMenge and Menge minus Abschlagsmenge. Example: parts with limits 4 and 10
            // and a value of 7 get 4 and 3. Whatever is left over after the last part is dropped
            // without an error.
            set
            {
                decimal remaining = value;

                foreach (var item in positionen.GetValues())
                {
                    // Setting zero clears every part, including parts that have no room left.
                    if (value == decimal.Zero)
                    {
                        item.TempÜberführungsMenge = decimal.Zero;
                        continue;
                    }

                  
                    // The room in this part, computed from its own values. Example: Menge 10,
                    // AbgerufeneMenge 6 and Abschlagsmenge 3 give max 4 and maxAbzug 7, so at most
                    // 4 is assigned below.
                    decimal max = item.Menge - item.AbgerufeneMenge;
                    decimal maxAbzug = item.Menge - item.Abschlagsmenge;

                  
                    // A part with no room keeps its previous TempÜberführungsMenge. The value is
                    // not reset to zero here.
                    if (max == decimal.Zero || maxAbzug == decimal.Zero)
                        continue;
                   

                    // hier die Mindestmenge
                    decimal _min = Math.Min(max, maxAbzug);

                    // hier korrigieren wir den max. Wert so, daß wir nicht die Mindestmenge überschreiten
                    // und nicht kleiner Null sind
                    decimal valueK = FMath.Clamp(value == decimal.Zero ? decimal.Zero : remaining, decimal.Zero, _min);

                    // The clamp works on remaining, not on value, so each later part sees only
                    // what earlier parts left over. Because value is non-zero at this point, the
                    // conditional inside the clamp always picks remaining.
                    item.TempÜberführungsMenge = valueK;
                    remaining -= valueK;

                    // Parts after this one keep their previous values; they are not reset to zero.
                    if (remaining == decimal.Zero)
                        break;
                }
            }
        }

        /// <summary>
        /// Both terms are sums over all parts, for example Menge 10+5 minus AbgerufeneMenge 2+0
        /// gives 13.
        /// </summary>
        public override decimal ÜberführbareMenge
        {
            get
            {
                return Menge - AbgerufeneMenge;
            }
        }

        public override decimal VKpreis
        {
            get
            {
                return First_D(decimal.Zero);
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override decimal ZuÜberführendeSeriennummern
        {
            get
            {
                return First_D(decimal.Zero);
            }
        }

        public override int ArtikelID
        {
            get
            {
                // Integer values below that call First_I come from the first part by reflection
                // and are 0 when there are no parts. Each property must be declared int, because
                // the result is unboxed as int.
                return First_I();
            }
        }

        public override int BelegID
        {
            get
            {
                return First_I();
            }
        }

        public override int BelegPosition
        {
            get
            {
                return First_I();
            }
            // Writes the same number to every part so that the parts stay in line with the
            // aggregate.
            set
            {
                foreach (FolgeArtikelPosition fap in positionen.Values)
                    fap.BelegPosition = value;
            }
        }

        public override int BestellungsPositionID
        {
            get
            {
                return First_I();
            }
        }

        public int Count
        {
            get
            {
                // Number of parts, not counting the set itself.
                return positionen.Count;
            }
        }

        public override int DirektlieferungsAuftragsPositionID
        {
            get
            {
                return First_I();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override int FolgeverarbeitungsParentID
        {
            get
            {
                return First_I();
            }
        }

        public override int FremdleistungFlag
        {
            get
            {
                return First_I();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override int ID
        {
            get
            {
                // The set's own ID from counter (0, -1, -2, ...). It has no relation to the part
                // IDs that key positionen.
                return id;
            }
        }

        public override int KundenArtikelstammID
        {
            get
            {
                return First_I();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override int LieferantenartikelID
        {
            get
            {
                return First_I();
            }
        }

        public override int OrtID
        {
            get
            {
                return First_I();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override int StücklistenImportObjekte
        {
            get
            {
                return First_I();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override int VerknuepftePositionID
        {
            get
            {
                return First_I();
            }
        }

        public override int VertreterAnteil2
        {
            get
            {
                return First_I();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public override int VorgängerBelegID
        {
            get
            {
                return First_I();
            }
        }

        public override int VorgängerPositionID
        {
            get
            {
                return First_I();
            }
        }

        public override string Artikelbezeichnung2Sprachvariante
        {
            get
            {
                // String values that call First_S come from the first part. An empty set gives "",
                // while a part whose property is null passes that null through.
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string ArtikelbezeichnungSprachvariante
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string ArtikelNummer
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string ArtikelNummer2
        {
            get
            {
                return First_S();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public override string BelegPositionsNummer
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Like Beleg, this keeps the value seen while parts existed so that it can be shown after
        /// the set becomes empty. With no cached value it returns "".
        /// </summary>
        public override string BelegPositionsNummerAlternativ
        {
            get
            {
                if (positionen.Count == 0)
                    return cache_BelegPositionsNummerAlternativ ?? "";

                // While parts exist, the value always comes from the first part. The remembered
                // copy is used only once the set is empty.
                string result = First_S();

                if (cache_BelegPositionsNummerAlternativ == null && positionen.Count > 0)
                    cache_BelegPositionsNummerAlternativ = result;

                return result;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string BelegPositionsNummerAngezeigt
        {
            // With manual position numbers switched on for the document, the alternative number is
            // shown. The same happens when no document is known.
            get
            {
                if (Beleg?.BelegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.ManuellePositionsnummern) ?? false)
                    return BelegPositionsNummerAlternativ;
                return BelegPositionsNummer;
            }
        }

        public override string Bestellnummer
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string Bezeichnung1
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string Bezeichnung2
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string EinheitBezeichnung
        {
            get
            {
                return First_S();
            }
        }

        public override string FLNotiz
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string Kundenartikelnummer
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string KundenPositionsNummer
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string KurzText
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string LagerKunde
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string LangText
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string Notizen
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string QuellBelegIdOhneQuellbeleg
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string OrtName
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string Version
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string ZeichenKunde
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string Zeichnungsnummer
        {
            get
            {
                return First_S();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        #region Public-Methoden

        /// <summary>
        /// Rejects null, a nested SuperPosition and an ID that is already present, returning false
        /// without changing anything. On success the part is linked to this set and all cached
        /// values are dropped.
        /// </summary>
        public bool Add(FolgeArtikelPosition Fap)
        {
            // All checks run before any change, so a refused part keeps its previous link and tag.
            if (Fap == null || Fap is SuperPosition || positionen.ContainsKey(Fap.ID))
                return false;

            Fap.GehörtZuSuperPosition = this;
            Fap.SuperPosTag = SuperPosTagEnum.PartOfSuperPos;


            positionen.Add(Fap.ID, Fap);

            // Clearing the memoised values makes First, Beleg and GetPositionsCollection look at
            // the new set of parts on their next call. cache_Beleg and
            // cache_BelegPositionsNummerAlternativ stay as they were.
            ResetAllValues();

            return true;
        }

        /// <summary>
        /// Skips invalid entries the same way the single Add does. Returns true when at least one
        /// entry was added. The cache is reset as soon as the list is non-empty, even if nothing
        /// from it was added.
        /// </summary>
        public bool Add(List<FolgeArtikelPosition> Liste)
        {
            bool result = false;
            // A null or empty list returns false without touching any cache.
            if (Liste != null && Liste.Count > 0)
            {
                foreach (var item in Liste)
                {
                    // positionen already holds the items added earlier in this loop, so a repeated
                    // ID within Liste is skipped as well, and its first occurrence wins.
                    if (item != null && !(item is SuperPosition) && !positionen.ContainsKey(item.ID))
                    {
                        item.SuperPosTag = SuperPosTagEnum.PartOfSuperPos;
                        item.GehörtZuSuperPosition = this;

                        positionen.Add(item.ID, item);
                        result = true;
                    }
                }
                ResetAllValues();
            }
            return result;
        }

        public override void BelegAbhängigeWerteLaden(IBeleg Beleg)
        {
            throw new NotImplementedException();
        }

        public override WertEinheit BerechneStücklistenGewicht(Stückliste.Stückliste SL, decimal Menge)
        {
            throw new NotImplementedException();
        }

        public override int[] ConstraintFeAuftragBelegZuordnungIDs()
        {
            // Returns null, not an empty array, when the set has no parts. Otherwise it returns
            // the first part's IDs only.
            return First?.ConstraintFeAuftragBelegZuordnungIDs();
        }

        public override int ConstraintFremdleistungID()
        {
            return First_I();
        }

        public override int ConstraintPreisanfrageFremdleistungID()
        {
            return First_I();
        }

        /// <summary>
        /// The values are copied to an array first because each part's Delete may remove it from
        /// this set, and changing the dictionary while it is being enumerated would throw.
        /// </summary>
        public override void Delete(bool Bestandzurücksetzen, bool DeletingBeleg, bool IgnorePPScontraints)
        {
            var vals = new FolgeArtikelPosition[positionen.Count];
            positionen.Values.CopyTo(vals, 0);

            for (int i = 0; i < vals.Length; i++)
                vals[i].Delete(Bestandzurücksetzen, DeletingBeleg, IgnorePPScontraints);

            // Clear runs after every part's Delete, whether or not those calls already took the
            // parts out. If one Delete throws, the later parts are neither deleted nor cleared.
            // This method does not call RefreshCache itself, so an emptied set then answers Beleg
            // and BelegPositionsNummerAlternativ from whatever earlier reads stored.
            positionen.Clear();
            ResetAllValues();
        }

        public override void DemandTeilabrufMenge(decimal Abrufmenge)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Hides the inherited Dispose and only calls it; the parts are not disposed here. A caller
        /// holding the object as FolgeArtikelPosition reaches the inherited method directly.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
        }

        public override decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ)
        {
            throw new NotImplementedException();
        }

        public override decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, decimal Benötigt)
        {
            throw new NotImplementedException();
        }

        public override decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, bool WarnungenAnzeigen, bool NegativZulässigeAlsLieferbarAnzeigen)
        {
            throw new NotImplementedException();
        }

        public override decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, bool WarnungenAnzeigen, bool NegativZulässigeAlsLieferbarAnzeigen, decimal Benötigt)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The collection is built once and cached. Add, Remove and ResetAllValues clear the cache,
        /// so the next call rebuilds it from the current parts.
        /// </summary>
        public PositionsCollection GetPositionsCollection()
        {
            object result = GetCachedObject();

            if (!(result is PositionsCollection))
            {
                // The collection is created for Beleg, which for an empty set is the remembered
                // document, and then receives the parts in dictionary order. An empty set yields
                // an empty collection.
                PositionsCollection collection = new PositionsCollection(Beleg, out ArtikelPositionsCollection klassenKollektion);

                foreach (FolgeArtikelPosition item in positionen.Values)
                    collection.Add(item);

                SetCachedObject(collection);

                result = collection;
            }
            return (PositionsCollection)result;
        }

        public override void GetVorgängerPositionID(out int HauptBelegPositionID, out int FolgeBelegPositionID)
        {
            // Reports 0 for both IDs, whatever the parts hold.
            HauptBelegPositionID = 0;
            FolgeBelegPositionID = 0;
        }

        /// <summary>
        /// Returns the position in dictionary order, the same order First uses, or -1 for null or
        /// an unknown part.
        /// </summary>
        public int IndexOf(FolgeArtikelPosition Pos)
        {
            if (Pos != null)
            {
                int counter = 0;
                int ID = Pos.ID;

                foreach (var item in positionen.Values)
                {
                    // Matches by ID rather than by reference, so another object with the same ID
                    // as a part is found at that part's index.
                    if (item.ID == ID)
                        return counter;
                    counter++;
                }
            }
            return -1;
        }

        public override void Lagerplanen(LagerplanungsTyp Typ, decimal Menge, DateTime Datum,
            IBeleg Beleg, int PosID, ArtikelObjekt ArtikelObjekt, LagerPlatz Ziellager, Option Option, bool Reservieren, bool Negiert)
        {
            throw new NotImplementedException();
        }

        public override void Lagerplanung_buchen(bool Planung, bool Negiert)
        {
        }

        public override void LagerplanungAktualisieren(DateTime FälligkeitsDatum)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Einstellen von Prädikaten auf Standard, zwecks korrekter Arbeit beim Auflösen.
        /// </summary>
        public void Prepare4Auflösen()
        {
            // Only the tag is reset. Each part stays in positionen and keeps GehörtZuSuperPosition
            // pointing at this set, unlike Remove, which clears both.
            foreach (var item in positionen.Values)
                item.SuperPosTag = SuperPosTagEnum.Standard;
        }

        public override void QuickSave(QuickSaveEnumPos Param, Token Token)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only parts with a non-zero transfer quantity are saved, that is, the ones
        /// TempÜberführungsMenge actually gave a share to.
        /// </summary>
        public override void QuickSave(QuickSaveEnumPos[] Param, Token Token)
        {
            foreach (var item in positionen.Values)
                if (item.TempÜberführungsMenge != decimal.Zero)
                    item.QuickSave(Param, Token);
        }

        /// <summary>
        /// Clears the caches first and then drops the parts, without unlinking the parts from this
        /// set.
        /// </summary>
        public void Recyler()
        {
            ResetAllValues();
            // cache_Beleg and cache_BelegPositionsNummerAlternativ are neither refreshed nor
            // cleared here, so an emptied set keeps answering with whatever earlier reads stored.
            positionen.Clear();
        }

        /// <summary>
        /// Bei 1 Objekt können einmalig einige Überschreibungen persistieren,
        /// das ist hiermit nachzuholen
        /// </summary>
        private void RefreshCache()
        {
            // Both caches are cleared first because the Beleg and BelegPositionsNummerAlternativ
            // getters fill them only while they are null; otherwise the values from the first read
            // would stay. beleg_ is not cleared here, so Beleg can still return its memo. Remove
            // calls ResetAllValues only afterwards.
            cache_Beleg = null;
            cache_BelegPositionsNummerAlternativ = null;
            cache_Beleg = Beleg;
            cache_BelegPositionsNummerAlternativ = BelegPositionsNummerAlternativ;
        }

        public override void RefreshLagerplanungen()
        {
            throw new NotImplementedException();
        }

        public override void Reload()
        {
        }

        /// <summary>
        /// Returns false for an unknown ID. The removed part is detached and its tag is set back to
        /// Standard.
        /// </summary>
        public bool Remove(int FapID)
        {
            if (positionen.ContainsKey(FapID))
            {
                // Only the removal of the last part refreshes the cache; Beleg and
                // BelegPositionsNummerAlternativ then rely on it.
                if (positionen.Count == 1)
                {
                    RefreshCache();
                }

                ResetAllValues();

                // The part is fetched and detached after the caches are reset. positionen.Remove
                // then succeeds, because the key was checked above.
                var temp = positionen[FapID];
                temp.GehörtZuSuperPosition = null;
                temp.SuperPosTag = SuperPosTagEnum.Standard;

                return positionen.Remove(FapID);
            }
            return false;
        }

        public bool Remove(FolgeArtikelPosition Fap)
        {
            // Membership is checked by ID only. If Fap is a different object carrying a stored
            // part's ID, Fap is detached and re-tagged, while the stored part leaves the set still
            // pointing at this set.
            if (Fap != null && positionen.ContainsKey(Fap.ID))
            {
                if (positionen.Count == 1)
                {
                    RefreshCache();
                }

                ResetAllValues();

                Fap.GehörtZuSuperPosition = null;
                Fap.SuperPosTag = SuperPosTagEnum.Standard;

                return positionen.Remove(Fap.ID);
            }
            return false;
        }

        public void ResetAllValues()
        {
            // Drops the memoised lookups and all three value caches, but not cache_Beleg or
            // cache_BelegPositionsNummerAlternativ, which an emptied set answers from. Add,
            // Remove, Delete and Recyler call this around their changes to positionen.
            beleg_ = null;
            position_ = null;

            dictPropValuesInt32.Clear();
            dictPropValuesObject.Clear();
            dictPropValuesDecimal.Clear();
        }

        /// <summary>
        /// Removes the cached entry for the caller's name from whichever of the three maps holds
        /// it. Unlike the Get and Set helpers, it uses the name as it stands without passing it
        /// through Proper.
        /// </summary>
        public void ResetValue([CallerMemberName] string PropName = "")
        {
            // Stops at the first map that holds the name, checking the decimal map, then object,
            // then integer. A name present in more than one map loses only its first entry.
            if (dictPropValuesDecimal.ContainsKey(PropName))
            {
                dictPropValuesDecimal.Remove(PropName);
            }
            else if (dictPropValuesObject.ContainsKey(PropName))
            {
                dictPropValuesObject.Remove(PropName);
            }
            else if (dictPropValuesInt32.ContainsKey(PropName))
            {
                dictPropValuesInt32.Remove(PropName);
            }
        }

        public override void Save()
        {
            throw new NotImplementedException();
        }

        public override void SaveArtikelbezeichnung2Sprachvariante()
        {
            throw new NotImplementedException();
        }

        public override void SaveArtikelbezeichnungSprachvariante()
        {
            throw new NotImplementedException();
        }

        public override void SaveDatumsWerte()
        {
            throw new NotImplementedException();
        }

        public override void SaveFLNotiz()
        {
            throw new NotImplementedException();
        }

        public override void SaveKurzText()
        {
            throw new NotImplementedException();
        }

        public override void SaveLangText()
        {
            throw new NotImplementedException();
        }

        public override void SaveTexte(bool NurSprachVarianten, bool BelegVersionErhöhen)
        {
        }

        public override void SetPosition(bool BelegversionErhöhen)
        {
            // Passes the call on to every part in dictionary order, unlike most methods here,
            // which use the first part only.
            foreach (var item in positionen.Values)
                item.SetPosition(BelegversionErhöhen);
        }

        public override void SetzeParameterFürGebindePosition(IArtikelPosition GebindePosition, Gebindedefinition gebdef)
        {
            // Only the first part is adjusted, and nothing happens on an empty set.
            if (First != null)
                First.SetzeParameterFürGebindePosition(GebindePosition, gebdef);
        }

        public override void Sync_mit_BelegController(IDataReaderEx RD)
        {
            // Feeds the reader to the first part only; the other parts are not synchronised here.
            if (First != null)
                First.Sync_mit_BelegController(RD);
        }

        public override bool Vorgangabgeschlossen()
        {
            // The first part alone decides, and an empty set reports false.
            return First?.Vorgangabgeschlossen() ?? false;
        }

        #endregion Public-Methoden

        #region Privat-Methoden

        /// <summary>
        /// The First_* helpers read the property named by the caller from the first part by
        /// reflection. As with SumDecimal, the calling member's name must match a property of
        /// FolgeArtikelPosition. Without parts each helper returns a fixed default.
        /// </summary>
        private bool First_B([CallerMemberName] string PropName = "")
        {
            var first = First;
            if (first == null)
                return false;
            // The value is unboxed as bool, so a property of another type throws
            // InvalidCastException.
            return (bool)dictPropInfos[PropName].GetValue(first);
        }

        /// <summary>
        /// A missing cache entry leaves result at zero, but the value is recomputed from the parts
        /// on every call anyway. The cache is only written here and never read back by this method.
        /// </summary>
        private decimal First_D(decimal Value = 0, [CallerMemberName] string PropName = "")
        {
            var first = First;
            if (first == null)
                return Value;
            // The value is unboxed as decimal. Value is returned only for an empty set, not when
            // the property itself holds zero.
            return (decimal)dictPropInfos[PropName].GetValue(first);
        }

        private int First_I([CallerMemberName] string PropName = "")
        {
            var first = First;

            // These two names are methods, not properties, so they have no entry in dictPropInfos
            // and always return 0.
            if (first == null || PropName == nameof(ConstraintFremdleistungID)
                || PropName == nameof(ConstraintPreisanfrageFremdleistungID))
                return 0;
            // The value is unboxed as int. Apart from the two names listed above, a member name
            // with no entry in dictPropInfos throws KeyNotFoundException.
            return (int)dictPropInfos[PropName].GetValue(first);
        }

        private string First_S([CallerMemberName] string PropName = "")
        {
            var first = First;
            if (first == null)
                return "";
            // A property of another type makes this cast throw InvalidCastException.
            return (string)dictPropInfos[PropName].GetValue(first);
        }

        /// <summary>
        /// Reads a cached decimal, or returns 0 when the key is absent.
        /// </summary>
        private decimal GetCachedDecimal([CallerMemberName] string PropName = "")
        {
            decimal result;
            if (dictPropValuesDecimal.TryGetValue(Proper(PropName), out result))
                return result;
            return decimal.Zero;
        }

        private object GetCachedObject([CallerMemberName] string PropName = "")
        {
            object result;
            if (dictPropValuesObject.TryGetValue(Proper(PropName), out result))
                return result;
            return null;
        }

        /// <summary>
        /// Strips a leading "Get" or "Set" so that a method such as GetPositionsCollection and a
        /// matching property share one cache key. Example: "GetPositionsCollection" becomes
        /// "PositionsCollection".
        /// </summary>
        private string Proper(string PropName)
        {
            string result = PropName ?? "";

            // A null name becomes "". Any name that begins with those three letters is trimmed, so
            // SetzeParameterFürGebindePosition would become zeParameterFürGebindePosition.
            return (result.StartsWith("Get") || result.StartsWith("Set")) ? result.Substring(3) : result;
        }

        /// <summary>
        /// Returns true when an existing entry was overwritten and false when a new one was added.
        /// </summary>
        private bool SetCachedDecimal(decimal Value, [CallerMemberName] string PropName = "")
        {
            string tmpProp = Proper(PropName);

            // The key has Get or Set removed, while SumDecimal stores under the untrimmed name.
            // For Ab2ReMenge both give the same key, so the next read of the getter overwrites the
            // value the setter stored.
            if (dictPropValuesDecimal.ContainsKey(tmpProp))
            {
                dictPropValuesDecimal[tmpProp] = Value;
                return true;
            }

            dictPropValuesDecimal.Add(tmpProp, Value);
            return false;
        }

        private bool SetCachedObject(object Value, [CallerMemberName] string PropName = "")
        {
            string tmpProp = Proper(PropName);

            if (dictPropValuesObject.ContainsKey(tmpProp))
            {
                dictPropValuesObject[tmpProp] = Value;
                return true;
            }

            dictPropValuesObject.Add(tmpProp, Value);
            return false;
        }

        private decimal SumDecimal([CallerMemberName] string PropName = "")
        {
            decimal result;
            dictPropValuesDecimal.TryGetValue(PropName, out result);
            // The sum runs by reflection over the property of the same name on each part. A
            // SuperPosition member that calls this must therefore share its name with a decimal
            // property of FolgeArtikelPosition, otherwise the lookup throws KeyNotFoundException.
            // With no parts the sum is 0.
            result = funcSumDecimal(positionen.Values, PropName);
            // Add_Update stores the latest sum under the caller's name as it stands, without
            // passing it through Proper.
            dictPropValuesDecimal.Add_Update(PropName, result);
            return result;
        }

        #endregion Privat-Methoden

        #region static methods

        /// <summary>
        /// Builds the service date from the chain of predecessor purchase lines. Each LEFT JOIN
        /// steps back one predecessor. The first predecessor whose document type matches supplies
        /// dateAusgang, and the result is null if none does. The ID is an int, so concatenating it
        /// adds only digits to the statement.
        /// </summary>
        public static ZephirDate LeistungsdatumFiltern(BelegTyp Belegtyp, int VorgängerpositionID, bool Konsignation)
        {
            ZephirDate result = null;
            // These two classifications choose both the SELECT expression and how many joins are
            // added.
            bool isEinkaufBeleg = BelegTypen.IstEinkaufbeleg(Belegtyp);
            bool isGutschrift = BelegTypen.IstGutschriftbeleg(Belegtyp);

            string strStatement = "";

            // Alias scheme: eap1 is the line whose ID is passed in, and eb1 is its document. Each
            // further eapN is the predecessor line of eapN-1, reached through
            // VorgaengerPositionID, and ebN is that line's document.
            strStatement = "SELECT ";

            // Outside credit notes, the chain is followed two steps back, or three for purchase
            // documents. The Konsignation flag picks the document type to look for.
            if (!isGutschrift)
            {
                // Example: a purchase document without Konsignation looks for BelegTyp.Einkauf at
                // eb1, eb2 and eb3. Any other document outside credit notes, with Konsignation
                // set, looks for Wareneingang at eb1 and eb2 only.
                int BelegTyp1 = Konsignation ? (int)BelegTyp.EinkaufKonsignation : (int)BelegTyp.Einkauf;
                int BelegTyp2 = Konsignation ? (int)BelegTyp.Wareneingang : (int)BelegTyp.Lieferschein;
                // The nested IFs test the nearest step first. When several predecessors have the
                // wanted type, the closest one supplies the date.
                strStatement += " IF(eb1.Belegtyp IS NOT NULL AND eb1.BelegTyp=" + (isEinkaufBeleg ? BelegTyp1 : BelegTyp2)
                    + ",eb1.dateAusgang, IF(eb2.Belegtyp IS NOT NULL AND eb2.BelegTyp="
                    + (isEinkaufBeleg ? BelegTyp1 : BelegTyp2) + ",eb2.dateAusgang,"
                    + (isEinkaufBeleg ? (" IF(eb3.Belegtyp IS NOT NULL AND eb3.BelegTyp="
                    + BelegTyp1 + ",eb3.dateAusgang, NULL)") : "NULL")
                    + ")) AS Leistungsdatum";
            }
            else
            {
                // For a credit note, the order document linked through bestellungartikelpositionen
                // decides the branch. If it is a credit note, the date comes from the order or
                // sales type among the first two predecessors. Otherwise the delivery or purchase
                // type is searched up to five steps back.
                int BelegEK = isEinkaufBeleg ? (int)BelegTyp.Bestellung : (int)BelegTyp.Verkauf;
                // Example: a purchase credit note with Konsignation uses Bestellung as BelegEK and
                // EinkaufKonsignation as BelegTyp1. A credit note that is not a purchase document,
                // without Konsignation, uses Verkauf and Lieferschein.
                int BelegTyp1 = isEinkaufBeleg
                    ? (Konsignation ? (int)BelegTyp.EinkaufKonsignation : (int)BelegTyp.Einkauf)
                    : (Konsignation ? (int)BelegTyp.Wareneingang : (int)BelegTyp.Lieferschein);

                strStatement += " IF(ebr.Belegtyp=" + (isEinkaufBeleg ? (int)BelegTyp.GutschriftVK : (int)BelegTyp.GutschriftVK)
                    + ",IF(eb1.Belegtyp IS NOT NULL AND eb1.BelegTyp=" + BelegEK
                    + ",eb1.dateAusgang,IF(eb2.Belegtyp IS NOT NULL AND eb2.BelegTyp=" + BelegEK
                    + ",eb2.dateAusgang,NULL)),IF(eb1.Belegtyp IS NOT NULL AND eb1.BelegTyp=" + BelegTyp1
                    + ",eb1.dateAusgang,IF(eb2.Belegtyp IS NOT NULL AND eb2.BelegTyp=" + (BelegTyp1)
                    + ",eb2.dateAusgang,IF(eb3.Belegtyp IS NOT NULL AND eb3.BelegTyp=" + BelegTyp1
                    + ",eb3.dateAusgang,IF(eb4.Belegtyp IS NOT NULL AND eb4.BelegTyp=" + BelegTyp1
                    + ",eb4.dateAusgang,IF(eb5.Belegtyp IS NOT NULL AND eb5.BelegTyp=" + BelegTyp1
                    + ",eb5.dateAusgang,NULL)))))) AS Leistungsdatum";
            }

            // The joins for steps three to five and for the order are added only for the branches
            // whose IF expressions refer to eb3 to eb5 and ebr. Leaving one out would make the SQL
            // refer to a table alias that does not exist.
            strStatement += " FROM einkaufartikelpositionen eap1 LEFT JOIN einkaufbeleg eb1 ON eap1.BelegID=eb1.BelegID LEFT JOIN einkaufartikelpositionen eap2 ON eap1.VorgaengerPositionID=eap2.EinkaufArtikelPositionenID LEFT JOIN einkaufbeleg eb2 ON eap2.BelegID=eb2.BelegID"
                  + ((isEinkaufBeleg || isGutschrift) ? " LEFT JOIN einkaufartikelpositionen eap3 ON eap2.VorgaengerPositionID=eap3.EinkaufArtikelPositionenID"
                  + " LEFT JOIN einkaufbeleg eb3 ON eap3.BelegID=eb3.BelegID" : "")
                  + (isGutschrift ? (" LEFT JOIN einkaufartikelpositionen eap4 ON eap3.VorgaengerPositionID=eap4.EinkaufArtikelPositionenID"
                  + " LEFT JOIN einkaufbeleg eb4 ON eap4.BelegID=eb4.BelegID"
                  + " LEFT JOIN einkaufartikelpositionen eap5 ON eap4.VorgaengerPositionID=eap5.EinkaufArtikelPositionenID"
                  + " LEFT JOIN einkaufbeleg eb5 ON eap5.BelegID=eb5.BelegID") : "")
                  + (isGutschrift ? (" LEFT JOIN bestellungartikelpositionen bap ON eap1.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID"
                  + " LEFT JOIN einkaufbeleg ebr ON bap.bestellungid=ebr.belegid") : "")
                  + " WHERE eap1.EinkaufArtikelPositionenID=" + VorgängerpositionID.ToString();

            // If no row is returned, the result stays null.
            using (var RD = DbConnection.Current.getResultReaderEx(strStatement))
                if (RD.Read())
                    result = RD.GetZephirDate("Leistungsdatum");

            return result;
        }

        #endregion static methods
    }
}
