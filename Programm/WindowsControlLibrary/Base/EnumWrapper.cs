using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WindowsControlLibrary.Base
{
    /// <summary>
    /// Basis der Aufzählungsklassen: jeder Wert hat eine ID (so wird er in der Datenbank gespeichert)
    /// und eine Bezeichnung für die Anzeige. Die Werte einer Klasse werden beim Erzeugen je Typ
    /// registriert (außer mit autoAdd = false) und sind über <see cref="GetValues{T}"/> und
    /// <see cref="GetByID{T}(int)"/> zu finden.
    /// </summary>
    [Serializable]
    public class EnumWrapper : IComparable
    {
        private static readonly Dictionary<Type, List<EnumWrapper>> werte = new Dictionary<Type, List<EnumWrapper>>();

        public EnumWrapper() { }

        public EnumWrapper(int ID, string Bezeichnung) : this(ID, Bezeichnung, true) { }

        public EnumWrapper(int ID, string Bezeichnung, string ToolTip) : this(ID, Bezeichnung, true)
        {
            this.ToolTip = ToolTip;
        }

        /// <param name="GenericName">unübersetzter Name (Schlüssel der Übersetzung); ohne Angabe die Bezeichnung</param>
        public EnumWrapper(int ID, string Bezeichnung, bool autoAdd, string GenericName = null, object Tag = null)
        {
            this.ID = ID;
            this.Bezeichnung = Bezeichnung;
            this.GenericName = GenericName ?? Bezeichnung;
            this.Tag = Tag;

            if (autoAdd)
            {
                lock (werte)
                {
                    if (!werte.TryGetValue(GetType(), out var liste))
                        werte[GetType()] = liste = new List<EnumWrapper>();
                    liste.Add(this);
                }
            }
        }

        /// <summary>
        /// Kopie eines Wertes als schlichter EnumWrapper (gleiche ID und Bezeichnung), z. B. zum
        /// Vergleich über die ID.
        /// </summary>
        public EnumWrapper(EnumWrapper Wert) : this(Wert.ID, Wert.Bezeichnung, false, Wert.GenericName)
        {
            ToolTip = Wert.ToolTip;
        }

        public int ID { get; protected set; }

        public string Bezeichnung { get; protected set; }

        public virtual string ToolTip { get; set; }

        public string GenericName { get; protected set; }

        public object Tag { get; set; }

        public override string ToString() => Bezeichnung;

        public override bool Equals(object obj) => obj is EnumWrapper ew && ew.ID == ID;

        public override int GetHashCode() => ID;

        public int CompareTo(object obj) => obj is EnumWrapper ew ? ID.CompareTo(ew.ID) : 1;

        public static bool operator ==(EnumWrapper A, EnumWrapper B)
        {
            if (ReferenceEquals(A, B)) return true;
            if (A is null || B is null) return false;
            return A.ID == B.ID;
        }

        public static bool operator !=(EnumWrapper A, EnumWrapper B) => !(A == B);

        public static explicit operator int(EnumWrapper Wert) => Wert.ID;

        /// <summary>
        /// Alle registrierten Werte des Typs in der Reihenfolge ihres Anlegens.
        /// </summary>
        public static T[] GetValues<T>() where T : EnumWrapper => (T[])GetValues(typeof(T));

        public static EnumWrapper[] GetValues(Type Typ)
        {
            Initialisiere(Typ);
            List<EnumWrapper> liste;
            lock (werte)
            {
                liste = werte.TryGetValue(Typ, out var l) ? l.ToList() : new List<EnumWrapper>();
            }
            var erg = (EnumWrapper[])Array.CreateInstance(Typ, liste.Count);
            for (int i = 0; i < liste.Count; i++)
                erg[i] = liste[i];
            return erg;
        }

        /// <summary>
        /// Die Werte mit einer ID unter dem Trennindex, dazu die ersten Anzahl Werte ab dem Trennindex.
        /// </summary>
        public static EnumWrapper[] GetValues(Type Typ, int Trennindex, int Anzahl)
        {
            var auswahl = GetValues(Typ).Where(w => w.ID < Trennindex + Anzahl).ToList();
            var erg = (EnumWrapper[])Array.CreateInstance(Typ, auswahl.Count);
            for (int i = 0; i < auswahl.Count; i++)
                erg[i] = auswahl[i];
            return erg;
        }

        /// <summary>
        /// Der Wert mit der ID, oder null wenn es keinen gibt.
        /// </summary>
        public static T GetByID<T>(int ID) where T : EnumWrapper => (T)GetByID(typeof(T), ID);

        public static EnumWrapper GetByID(Type Typ, int ID) => GetValues(Typ).FirstOrDefault(w => w.ID == ID);

        /// <summary>
        /// Der Wert mit der Bezeichnung, oder null wenn es keinen gibt.
        /// </summary>
        public static T GetByBezeichnung<T>(string Bezeichnung) where T : EnumWrapper
            => GetValues<T>().FirstOrDefault(w => w.Bezeichnung == Bezeichnung);

        /// <summary>
        /// Bitfeld mit einem gesetzten Bit je Wert (Bit = ID), z. B. als Filtermaske "alles".
        /// </summary>
        /// <summary>Das Bit dieses Werts in einem Bitfeld (1 &lt;&lt; ID), wie in <see cref="GetBitfeld{T}"/>.</summary>
        public int Bit => 1 << ID;

        public static int GetBitfeld<T>() where T : EnumWrapper => GetValues<T>().Aggregate(0, (b, w) => b | (1 << w.ID));

        /// <summary>
        /// Die Werte stehen in statischen Feldern; das Lesen eines Feldes führt den statischen
        /// Konstruktor des Typs aus, der sie anlegt.
        /// </summary>
        private static void Initialisiere(Type Typ)
        {
            var feld = Typ.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault();
            feld?.GetValue(null);
        }
    }
}
