#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using static System.Math;

// ReSharper disable TooManyArguments
// ReSharper disable InlineOutVariableDeclaration
// ReSharper disable InconsistentNaming
// ReSharper disable IdentifierTypo
// ReSharper disable InconsistentNaming
// ReSharper disable CommentTypo

#endregion

namespace WindowsControlLibrary.Misc
{
    /// <summary>
    ///     Erweiterungen von Typen
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        ///     Fügt alle Elemente der Liste zum Set hinzu. Schlägt ein Hinzufügen fehl, wird der ursprüngliche Inhalt
        ///     wiederhergestellt.
        /// </summary>
        /// <param name="Setze">Set, zu dem hinzugefügt wird</param>
        /// <param name="Liste">Hinzuzufügende Elemente</param>
        /// <returns><c>true</c> wenn alle Elemente hinzugefügt wurden.</returns>
        public static bool AddRange<T>(this ISet<T> Setze, IEnumerable<T> Liste)
        {
            var HinzugefügtAlle = true;

            // Snapshot of the set before any add, so the original content can be restored if one
            // element is already present.
            var Kopie = new HashSet<T>(Setze);

            foreach (var Item in Liste)
            {
                // ISet.Add returns false for an element already in the set, so a single duplicate,
                // whether already present or repeated within Liste, stops the loop.
                if (Setze.Add(Item)) continue;

                HinzugefügtAlle = false;

                break;
            }

            if (HinzugefügtAlle) return true;

            // Rollback: everything added so far is discarded and the snapshot is written back, so
            // the set either takes all elements or keeps its old content. The snapshot is a
            // HashSet with the default comparer, whatever comparer Setze uses.
            Setze.Clear();

            foreach (var Item in Kopie) { Setze.Add(Item); }

            return false;
        }

        /// <summary>
        ///     Hinzufügen einer Aufzählbaren-Liste zur Liste
        /// </summary>
        public static void AddRange<T>(this Collection<T> Liste, IEnumerable<T> ZumHinzufügen)
        {
            foreach (var Item in ZumHinzufügen) { Liste.Add(Item); }
        }

        /// <summary>
        ///     Sind alle Elemente null?
        /// </summary>
        public static bool AlleElementeLeer(this IList Liste)
        {
            for (var i = 0; i < Liste.Count; i++) { if (Liste[i] != null) return false; }

            return true;
        }

        /// <summary>
        ///     Sind alle Elemente auf Standardwert?
        /// </summary>
        public static bool AlleElementeLeer<T>(this T?[] Liste) where T : struct
        {
            for (var i = 0; i < Liste.Length; i++) { if (Liste[i].HasValue) return false; }

            return true;
        }

        /// <summary>
        ///     Sind alle Elemente null?
        /// </summary>
        public static bool AllElementeLeer<T>(this T[] Liste) where T : class
        {
            for (var i = 0; i < Liste.Length; i++) { if (Liste[i] != null) return false; }

            return true;
        }

        /// <summary>
        ///     Lässt alle Spalten der Liste automatisch in die Größe passen
        /// </summary>
        public static void AutoSizeColumns(this ListView LV)
        {
            // A column width of -2 makes the ListView size each column to fit both its header and
            // its content.
            foreach (ColumnHeader Spalte in LV.Columns) { Spalte.Width = -2; }
        }

        /// <summary>
        /// Dekonstruiert ein KeyValuePair in zwei Objekte
        /// </summary>
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> KVP, out TKey Schlüssel, out TValue Wert)
        {
            Schlüssel = KVP.Key;
            Wert = KVP.Value;
        }
        /// <summary>
        /// Prüft ob eines der Elemente im paar der Bedingung entspricht
        /// </summary>
        public static bool Einige<T, K>(this SortedList<T, K> Liste, Func<KeyValuePair<T, K>, bool> Prädikat)
        {
            foreach (var KVP in Liste)
                if (Prädikat(KVP))
                    return true;

            return false;
        }
        /// <summary>
        /// Gibt ein Einzelnes Ergebnis wieder, oder wirft eine Exception
        /// </summary>
        public static XmlNode Einzeln(this XmlNodeList Liste, Func<XmlNode, bool> Funktion)
        {
            var c = 0;

            XmlNode Ret = null;

            foreach (XmlNode Node in Liste)
                if (Funktion(Node))
                {
                    c++;
                    Ret = Node;
                }

            // Throws whenever the count is not exactly one, so no match also throws, even though
            // the message only mentions more than one match.
            return c != 1 ? throw new InvalidOperationException("Mehr als ein XML-Node erfüllt die Bedingung.") : Ret;
        }

        public static StringBuilder Entferne4SB(this StringBuilder SB) => SB.Entferne4SB(false);

        public static StringBuilder Entferne4SB(this StringBuilder SB, bool VollText)
        {
            // Null and empty input are returned as the same instance. Any other input gets a new
            // StringBuilder.
            if (SB is null || SB.Length == 0) // nichts entfernen
                return SB;

            if (VollText) //Zusätzliche SQL Anweisungen entfernen
                return SB.EntferneVollText4SB();

            var returnSB = new StringBuilder();

            // Each double quote, single quote and backslash gets a backslash in front, so
            // "O'Brien" becomes "O\'Brien". NUL characters are dropped, not escaped.
            for (var i = 0; i < SB.Length; i++)
            {
                switch (SB[i])
                {
                    case '"':
                    case '\'':
                    case '\\':
                        returnSB.Append('\\'); //"\\"
                        break;
                    default:
                        break;
                }

                // The escape backslash is appended before this check, so only the NUL character
                // itself is dropped.
                if (SB[i] != (char)0) returnSB.Append(SB[i]);
            }

            return returnSB;
        }

        /// <summary>
        ///     Entfernt Spezielle Zeichen aus dem String, wie <span xml:space="preserve"> 
        ///<![CDATA[<,>,","]]></span>
        ///     etc.
        /// </summary>
        /// <param name="SB">Zeichenkette</param>
        /// <returns>SB ohne Sonderzeichen</returns>
        public static StringBuilder EntferneSpezialZeichen(this StringBuilder SB)
        {
            var NSB = new StringBuilder();

            for (var i = 0; i < SB.Length; i++)
            {
                // Only digits, letters, the single quote and the space are kept. The single quote
                // survives, so the result is not free of quote characters.
                if (SB[i] >= '0' && SB[i] <= '9' || char.IsLetter(SB[i]) || SB[i] == '\'' || SB[i] == ' ')
                    NSB.Append(SB[i]);
            }

            return NSB;
        }

        /// <summary>
        ///     Entfernt Spezielle Zeichen aus dem String, wie <span xml:space="preserve"> 
        ///<![CDATA[<,>,","]]></span>
        ///     etc.
        /// </summary>
        /// <param name="Zeichen">Zeichenkette</param>
        /// <returns>SB ohne Sonderzeichen</returns>
        public static string EntferneSpezialZeichen(this string Zeichen)
        {
            var sb = new StringBuilder();
            foreach (var c in Zeichen)
            {
                // Same filter as the StringBuilder overload: digits, letters, single quote and
                // space.
                if (c >= '0' && c <= '9' || char.IsLetter(c) || c == '\'' || c == ' ') sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        ///     Konvertiert den String in einen StringBulider und entfernt SQLSonderZeichen wie ', ["]
        /// </summary>
        public static StringBuilder EntferneUndKonvertiere4SB(this string S) => new StringBuilder().Append(S).Entferne4SB(false);

        /// <summary>
        /// Like Entferne4SB, but it also escapes % and _, the LIKE wildcards, so "50%_x" becomes
        /// "50\%\_x". Null and empty input are returned unchanged.
        /// </summary>
        public static StringBuilder EntferneVollText4SB(this StringBuilder SB)
        {
            if (SB is null || SB.Length == 0) // nichts entfernen
                return SB;

            var returnSB = new StringBuilder();

            for (var i = 0; i < SB.Length; i++)
            {
                switch ((int)SB[i])
                {
                    case 34: //"
                    case 37: //%
                    case 39: //'
                    case 92: //\
                    case 95: //_
                        returnSB.Append('\\'); //"\\"
                        break;
                    default:
                        break;
                }

                // NUL characters are dropped. The other characters, escaped or not, are copied
                // through.
                if (SB[i] != (char)0) returnSB.Append(SB[i]);
            }

            return returnSB;
        }

        public static bool Enthält(this string Quelle, string ZuChecken, StringComparison ZeichenkettenVergleich)
        {
            // A null search string counts as not contained. A null Quelle still throws.
            if (ZuChecken == null) return false;

            return Quelle.IndexOf(ZuChecken, ZeichenkettenVergleich) >= 0;
        }

        public static bool EnthältXMLElement(this XmlNodeList Liste, string Name)
        {
            foreach (XmlNode Node in Liste)
            {
                if (Node.NodeType == XmlNodeType.Element && Node.Name == Name) return true;
            }

            return false;
        }

        /// <summary>
        /// Binds an enum as key/value pairs. The display text comes from ToString, not from any
        /// Description attribute.
        /// </summary>
        public static BindingSource EnumZuBindingSource<T>() where T : Enum
        {
            return new BindingSource(EnumZuDictionary<T>(), null);
        }

        /// <summary>
        ///     Konvertiert ein Enum, in einen Dictionary-Eintrag
        /// </summary>
        /// <typeparam name="T">Enum, von dem konvertiert wird</typeparam>
        /// <returns>Konvertiertes Dictionary</returns>
        public static Dictionary<T, string> EnumZuDictionary<T>() where T : Enum
        {
            // Enum.GetValues yields one entry per declared name, so two names sharing one value
            // would make Add throw on the duplicate key.
            Dictionary<T, string> dic = new Dictionary<T, string>();
            foreach (T Wert in Enum.GetValues(typeof(T)))
            {
                dic.Add(Wert, Wert.ToString());
            }

            return dic;
        }

        /// <summary>
        /// Replaces every matching element, not just the first one.
        /// </summary>
        public static void Ersetze<T>(this List<T> Liste, Func<T, bool> Prädikat, T Ersetzung)
        {
            for (var i = 0; i < Liste.Count; i++)
            {
                if (Prädikat(Liste[i])) Liste[i] = Ersetzung;
            }
        }

        /// <summary>
        ///     Ersetzt die erste Vorkommende Zeichenkette in der Zeichenkette durch die Ersetzung
        /// </summary>
        /// <param name="S">Zeichenkette</param>
        /// <param name="ZuErsetzen">
        ///     Zeichenkettenwert der ersetzt werden soll
        ///     Die erste gefundene Zeichenkette wird ersetzt
        /// </param>
        /// <param name="Ersetzung">Zeichenkettenwert der das zu Ersetzende Ersetzen soll</param>
        /// <returns>Ersteztes Ergebnis</returns>
        public static string ErsetzeErstes(this string S, string ZuErsetzen, string Ersetzung)
        {
            // IndexOf(string) compares using the current culture. An empty ZuErsetzen matches at
            // position 0, so Ersetzung is inserted at the front.
            var pos = S.IndexOf(ZuErsetzen);

            return pos < 0 ? S : S.Substring(0, pos) + Ersetzung + S.Substring(pos + ZuErsetzen.Length);
        }

        /// <summary>
        ///     Ersetzt die letzte Vorkommende Zeichenkette in der Zeichenkette durch die Ersetzung
        /// </summary>
        /// <param name="S">Zeichenkette</param>
        /// <param name="ZuErsetzen">
        ///     Zeichenkettenwert der ersetzt werden soll
        ///     Die letzte gefundene Zeichenkette wird ersetzt
        /// </param>
        /// <param name="Ersetzung">Zeichenkettenwert der das zu Ersetzende Ersetzen soll</param>
        /// <returns>Ersteztes Ergebnis</returns>
        public static string ErsetzeLetztes(this string S, string ZuErsetzen, string Ersetzung)
        {
            // LastIndexOf(string) also uses the current culture. The last occurrence is removed
            // and Ersetzung is inserted at the same index.
            var lastIndex = S.LastIndexOf(ZuErsetzen);
            return lastIndex < 0 ? S : S.Remove(lastIndex, ZuErsetzen.Length).Insert(lastIndex, Ersetzung);
        }

        /// <summary>
        /// Findet das erste Element in einer IEnumerable und gibt es zurück oder gibt null
        /// </summary>

        public static T ErsteOderStandard<T>(this IEnumerable Aufzählbar, Predicate<T> Prädikat)
        {
            foreach (var x in Aufzählbar)
                if (x is T t)
                {
                    var X = t;
                    if (Prädikat.Invoke(X))
                        return X;
                }

            return default;
        }

        /// <summary>
        ///     Hinzufügen einer Aufzählbaren-Liste zur Liste
        /// </summary>
        public static void FügeSchlangeElementeHinzu<T>(this Queue<T> Schlange, IEnumerable<T> ZumHinzufügen)
        {
            foreach (var Item in ZumHinzufügen) { Schlange.Enqueue(Item); }
        }

        /// <summary>
        ///     Entfernt den ersten Wert, der in der Queue ist aus der Queue.
        /// </summary>
        /// <typeparam name="T">Typ der im Queue vorhanden ist</typeparam>
        /// <param name="queue">Queue, aus der entfernt werden soll.</param>
        /// <param name="value">Der zu entfernande Wert.</param>
        /// <returns>
        ///     <c>true</c> wenn der Wert entfernt wurde.
        /// </returns>
        /// <remarks> ACHTUNG: Nur wenn es auch wirklich auszutauschen klappt ;).</remarks>
        public static bool RemoveFromQueue<T>(this Queue<T> queue, T value)
        {
            // Contains followed by Remove makes two passes. Only the first equal element is
            // removed, and the rest keep their queue order.
            if (queue.Contains(value))
            {
                var lstTemp = new List<T>(queue);

                lstTemp.Remove(value);

                queue.Clear();

                lstTemp.ForEach(i => queue.Enqueue(i));

                return true;
            }
            else
                return false;
        }

        /// <summary>
        ///     Entfernt den ersten Wert, der in der Queue ist aus der Queue, thread-synchronsitert.
        /// </summary>
        /// <typeparam name="T">Typ der im Queue vorhanden ist</typeparam>
        /// <param name="queue">Queue, aus der entfernt werden soll.</param>
        /// <param name="value">Der zu entfernande Wert.</param>
        /// <returns>
        ///     <c>true</c> wenn der Wert entfernt wurde.
        /// </returns>
        /// <remarks> ACHTUNG: Nur wenn es auch wirklich auszutauschen klappt ;).</remarks>
        public static bool RemoveFromQueue_Sync<T>(this Queue<T> queue, T value)
        {
            // Locks the queue's SyncRoot. Other code must lock the same object for this to exclude
            // it.
            lock (((ICollection)queue).SyncRoot)
            {
                if (queue.Contains(value))
                {
                    var Liste = new List<T>(queue);

                    // Only the first matching occurrence is removed. Later duplicates stay in the
                    // queue.
                    _ = Liste.Remove(value);

                    queue.Clear();

                    Liste.ForEach(i => queue.Enqueue(i));

                    return true;
                }
                else
                    return false;
            }
        }

        public static void Fülle<T>(this T[] Array, T Gefüllt) where T : struct
        {
            for (var i = 0; i < Array.Length; i++) { Array[i] = Gefüllt; }
        }

        public static StringBuilder GrosSchreiben(this StringBuilder SB)
        {
            if (SB is null || SB.Length == 0) // nichts umwandeln
                return SB;

            // Converts in place using the current culture and returns the same instance, unlike
            // the escaping methods.
            for (var i = 0; i < SB.Length; i++)
                SB[i] = char.IsLetter(SB[i])
                    ? char.IsLower(SB[i])
                        ? char.ToUpper(SB[i])
                        : SB[i]
                    : SB[i];

            return SB;
        }

        /// <summary>
        ///     Prüft, ob die Elemente doppelt vorkommen
        /// </summary>
        public static bool HatDuplikate<T>(this IEnumerable<T> Aufzählbar)
        {
            ISet<T> knownKeys = new HashSet<T>();
            // Any stops at the first element that HashSet.Add rejects, so the sequence is only
            // read up to the first duplicate.
            return Aufzählbar.Any(item => !knownKeys.Add(item));
        }

        public static StringBuilder HinzufügeAbfrageZeile(this StringBuilder SB, string Wert)
        {
            // Adds a space before the line break, so each query line ends with a trailing blank:
            // "A" becomes "A \r\nB".
            return SB?.HinzufügeLeerzeichen().Append(Environment.NewLine).Append(Wert);
        }

        public static StringBuilder HinzufügeAbfrageZeile(this StringBuilder SB, StringBuilder Wert)
        {
            return SB?.HinzufügeLeerzeichen().Append(Environment.NewLine).Append(Wert);
        }

        public static StringBuilder HinzufügeAbfrageZeileMitTabs(this StringBuilder SB, int NrTABS, string Wert)
        {
            return SB?.HinzufügeLeerzeichen().Append(Environment.NewLine).HinzufügeTabs(NrTABS).Append(Wert);
        }

        public static StringBuilder HinzufügeAbfrageZeileMitTabs(this StringBuilder SB, int NrTABS, StringBuilder Wert)
        {
            return SB?.HinzufügeLeerzeichen().Append(Environment.NewLine).HinzufügeTabs(NrTABS).Append(Wert);
        }

        public static StringBuilder HinzufügeAbfrageZeileMitTabsUndLeerzeichen(this StringBuilder SB, int NRTABS, int NRLeerzeichen, string Wert)
        {
            // Order matters here: trailing space, then line break, then tabs, then the spaces,
            // then the value.
            return SB?.HinzufügeLeerzeichen().Append(Environment.NewLine).HinzufügeTabs(NRTABS).HinzufügeLeerzeichen(NRLeerzeichen).Append(Wert);
        }

        /// <summary>
        ///     Hängt an das StringBuilder-Objekt ein Leerzeichen an
        /// </summary>
        /// <param name="SB">StringBuilder Objekt der bearbeitet werden soll.</param>
        /// <returns>Objekt mit Leerzeichen</returns>
        public static StringBuilder HinzufügeLeerzeichen(this StringBuilder SB)
        {
            return SB?.Append(" ");
        }

        /// <summary>
        ///     Hängt so oft ein Leerzeichen an wie gewünscht wird.
        /// </summary>
        /// <param name="SB">StringBuilder Objekt der bearbeitet werden soll.</param>
        /// <param name="NR_Leerzeichen">Wie viele Leerzeichen hinzugefügt werden sollen.</param>
        /// <returns>Objekt mit angehängten Leerzeichen.</returns>
        public static StringBuilder HinzufügeLeerzeichen(this StringBuilder SB, int NR_Leerzeichen)
        {
            // Zero or negative counts add nothing. A null SB stays null because each call uses the
            // null-conditional append.
            if (NR_Leerzeichen >= 0)
            {
                for (var i = 0; i < NR_Leerzeichen; i++) { HinzufügeLeerzeichen(SB); }
            }

            return SB;
        }

        public static StringBuilder HinzufügeLeerzeichen_L(this StringBuilder SB, string Wert)
        {
            return SB?.HinzufügeLeerzeichen().Append(Wert);
        }

        public static StringBuilder HinzufügeLeerzeichen_L(this StringBuilder SB, StringBuilder Wert)
        {
            return SB?.HinzufügeLeerzeichen().Append(Wert);
        }

        public static StringBuilder HinzufügeLeerzeichen_R(this StringBuilder SB, string Wert)
        {
            return SB?.Append(Wert).HinzufügeLeerzeichen();
        }

        public static StringBuilder HinzufügeLIKEZuAbfrage(this StringBuilder SB, StringBuilder Wert)
        {
            // Unlike the others, this has no null check, so a null SB throws. The result is " '%"
            // + value + "%' ". Wert is not escaped, so callers escape it first.
            return SB.HinzufügeLeerzeichen_L("'%").Append(Wert).HinzufügeLeerzeichen_R("%'");
        }

        public static StringBuilder HinzufügeLIKEZuAbfrage(this StringBuilder SB, string Wert)
        {
            return SB.HinzufügeLeerzeichen_L("'%").Append(Wert).HinzufügeLeerzeichen_R("%'");
        }

        /// <summary>
        ///     Fügt einer Liste eine andere Liste hinzu
        /// </summary>
        /// <typeparam name="T">Typ der Liste</typeparam>
        /// <param name="Liste">Liste, welcher bearbeitet werden soll</param>
        /// <param name="Andere">Liste, welche hinzugefügt werden soll</param>
        public static void HinzufügeListe<T>(this SynchronizedCollection<T> Liste, IEnumerable<T> Andere)
        {
            foreach (var item in Andere) { Liste.Add(item); }
        }

        /// <summary>
        ///     Hängt wie oft ein Tab hinzu wie gewünscht wird -> "\t\t\t$(text)"
        /// </summary>
        /// <param name="SB">StringBuilder Objekt der bearbeitet werden soll.</param>
        /// <param name="NR_TABS">Wie viele TABS hinzugefügt werden sollen.</param>
        /// <returns>Objekt mit angehängten Tabs.</returns>
        public static StringBuilder HinzufügeTabs(this StringBuilder SB, int NR_TABS)
        {
            // A null builder or a non-positive count leaves SB unchanged.
            if (SB != null && NR_TABS > 0)
            {
                for (var i = 0; i < NR_TABS; i++) { SB.Append("\t"); }
            }

            return SB;
        }
        /// <summary>
        /// Fügt das Element hinzu, wenn das Prädikat zutrifft
        /// </summary>
        public static void HinzufügeWenn<T>(this List<T> Liste, T Item, Func<T, bool> Prädikat) { if (Prädikat(Item)) Liste.Add(Item); }

        /// <summary>
        /// Hängt an einen Abfragenstatement eine Wert
        /// </summary>
        /// <param name="SB">StringBuilder Objekt der bearbeitet werden soll.</param>
        /// <param name="Wert">"3333"</param>
        /// <returns>"an StringBuilder' '3333'"</returns>
        public static StringBuilder HinzufügeWerteZuAbfrage(this StringBuilder SB, string Wert)
        {
            // The result is " '" + value + "' ". Wert is inserted as it is, so callers escape it
            // first.
            return SB?.HinzufügeLeerzeichen_L("'").Append(Wert).HinzufügeLeerzeichen_R("'");
        }

        /// <summary>
        /// Hängt an einen Abfragenstatement eine Wert
        /// </summary>
        /// <param name="SB">StringBuilder Objekt der bearbeitet werden soll.</param>
        /// <param name="Wert">"3333"</param>
        /// <returns>'' und ' mit dem übergebenen Wert der bereits im StringBuilder vorhanden war</returns>
        public static StringBuilder HinzufügeWertZuAbfrage(this StringBuilder SB, StringBuilder Wert)
        {
            return SB?.HinzufügeLeerzeichen_L("'").Append(Wert).HinzufügeLeerzeichen_R("'");
        }

        /// <summary>
        ///     Sucht in Instanz nach Wert und gibt die erste Position wieder.
        /// </summary>
        /// <param name="SB">StringBuilder Objekt der bearbeitet werden soll.</param>
        /// <param name="Wert">Wert nachder in der Instanz gesucht werden soll.</param>
        /// <returns>erste Position in der Instanz nach Wert bei 0 beginnend.</returns>
        public static int IndexVon(this StringBuilder SB, string Wert)
        {
            // An empty or null search value returns -2, which differs from the -1 meaning not
            // found. The search is case-sensitive and starts at 0.
            return string.IsNullOrEmpty(Wert) ? -2 : SB.IndexVon(Wert, 0, false);
        }

        /// <summary>
        ///     Sucht in Instanz nach Wert und gibt die Position wieder.
        /// </summary>
        /// <param name="SB">StringBuilder Objekt der bearbeitet werden soll.</param>
        /// <param name="Wert">Wert nach der in der Instanz gesucht werden soll.</param>
        /// <param name="StartIndex">Bei welchem Zeichen in der Instanz mit der Suche begonnen werden soll.</param>
        /// <param name="IgnoriereGrosKleinSchreibung">
        ///     soll die Gross-/Kleinschreibung zum Suchen ignoriert werden?
        ///     <c>true</c> Ja; <c>false</c> Nein.
        /// </param>
        /// <returns>
        ///     erste Position in der Instanz in der Wert gefunden wurde, auch ignorieren von Gross-/Kleinschreibung ist bei starten
        ///     von 0 beginnend zurückgegebene Wert in einer Instanz in der Wert nicht gefunden <c>-1</c>
        /// </returns>
        public static int IndexVon(this StringBuilder SB, string Wert, int StartIndex, bool IgnoriereGrosKleinSchreibung)
        {
            var l_Wert = Wert.Length;
            // Last index where a match can still start: for Length 10 and Wert length 3, i runs
            // from StartIndex to 7. A null Wert throws here.
            var l_Erg = SB.Length - l_Wert + 1;

            if (IgnoriereGrosKleinSchreibung)
            {
                for (var i = StartIndex; i < l_Erg; i++)
                {
                    // Compares case-insensitively one character at a time with char.ToLower in the
                    // current culture, not culture-invariant and not string-level.
                    if (char.ToLower(SB[i]) != char.ToLower(Wert[0])) continue;

                    var j = 1;

                    while (j < l_Wert)
                    {
                        if (char.ToLower(SB[i + j]) != char.ToLower(Wert[j])) break;

                        j++;
                    }

                    if (j == l_Wert) return i;
                }

                return -1;
            }

            for (var i = StartIndex; i < l_Erg; i++)
            {
                if (SB[i] != Wert[0]) continue;

                var j = 1;

                while (j < l_Wert)
                {
                    if (SB[i + j] != Wert[j]) break;

                    j++;
                }

                if (j == l_Wert) return i;
            }

            return -1;
        }

        public static bool IstLeer(this StringBuilder SB) => SB.Length == 0;

        /// <summary>
        ///     Liste mit 0 Elementen oder NULL
        /// </summary>
        public static bool IstNullOderEmpty(this ArrayList Liste) => Liste is null || Liste.Count == 0;

        /// <summary>
        ///     Liste mit 0 Elementen oder NULL
        /// </summary>
        public static bool IstNullOderEmpty<T>(this IList<T> Liste) => Liste is null || !(Liste.Count > 0);

        /// <summary>
        ///     Liste mit 0 Elementen oder NULL
        /// </summary>
        public static bool IstNullOderEmpty<T>(this List<T> Liste) => Liste is null || !(Liste.Count > 0);

        /// <summary>
        ///     Liste mit 0 Elementen oder NULL
        /// </summary>
        public static bool IstNullOderEmpty(this IList Liste) => Liste is null || !(Liste.Count > 0);

        /// <summary>
        /// Compares against default(KeyValuePair), so a pair with a default key and a default value
        /// counts as standard, for example (0, null).
        /// </summary>
        public static bool IstStandard<T, K>(this KeyValuePair<T, K> Paar) where T : struct => default(KeyValuePair<T, K>).Equals(Paar);

        public static bool IstIn<T>(this T Aktuell, params T[] Liste)
        {
            // Throws when the value is null or the list is null. The text passed is the parameter
            // name argument, not the message.
            return Aktuell != null && Liste != null
                ? Liste.Contains(Aktuell)
                : throw new ArgumentNullException("Der zu prüfende Wert oder die Liste waren NULL!");
        }

        /// <summary>
        /// Concartiniert mit gegebenem Trennzeichen
        /// </summary>
        public static string Join<T>(this IList<T> Liste, string Trennzeichen, bool EntferneNull = true)
        {
            // By default, null elements are dropped before joining. Otherwise string.Join writes
            // them as empty strings.
            return !EntferneNull
                ? string.Join(Trennzeichen, Liste)
                : string.Join(Trennzeichen, Liste.Where(l => l != null));
        }

        public static StringBuilder Kleinschreiben(this StringBuilder SB)
        {
            if (SB is null || SB.Length == 0) // nichts umwandeln
                return SB;

            for (var i = 0; i < SB.Length; i++)
                SB[i] = char.IsLetter(SB[i])
                    ? char.IsUpper(SB[i])
                        ? char.ToLower(SB[i])
                        : SB[i]
                    : SB[i];

            return SB;
        }

        /// <summary>
        /// Does not check that InklusiveMin &lt;= InklusiveMax. If Min &gt; Max, every value below
        /// Min returns Min.
        /// </summary>
        public static int Klemme(this int Wert, int InklusiveMin, int InklusiveMax) => Wert < InklusiveMin
            ? InklusiveMin
            : Wert > InklusiveMax
            ? InklusiveMax
            : Wert;

        /// <summary>
        ///     Erstellt eine neue Liste und kopiert in die neue Liste alle Items.
        /// </summary>
        /// <param name="Liste">zu duplizierende Liste </param>
        /// <returns>neue Liste mit allen Items</returns>
        public static List<T> Klone<T>(this List<T> Liste)
        {
            if (Liste is null) throw new ArgumentNullException("List war NULL");

            // A shallow copy: the new list holds the same element references.
            var NeueListe = new List<T>(Liste);

            return NeueListe;
        }

        /// <summary>
        ///     Klont einen StringBuilder, sodass Änderungen im neuen SB keine Auswirkungen auf den alten haben
        /// </summary>
        public static StringBuilder Klone(this StringBuilder SB, StringBuilder SB_Referenz)
        {
            // Appends the contents of SB_Referenz to SB, so SB keeps what it already had. A null
            // SB_Referenz throws in IstLeer.
            if (!SB_Referenz.IstLeer())
                for (var i = 0; i < SB_Referenz.Length; i++)
                    SB.Append(SB_Referenz[i]);

            return SB;
        }

        /// <summary>
        ///     Erstellt einen neuen StringBuilder aus einem bestehenden zwischen zwei Indexen
        /// </summary>
        public static StringBuilder KloneZwischenIndexes(this StringBuilder SB, int INIT, int MAX)
        {
            var SBNeu = new StringBuilder();

            // INIT must not be negative and MAX must not exceed Length. Otherwise the result is empty.
            // The copied range is [INIT, MAX).
            if (INIT >= 0 && MAX > 0 && !SB.IstLeer() && MAX <= SB.Length)
            {
                for (var i = INIT; i < MAX; i++) { SBNeu.Append(SB[i]); }

                return SBNeu;
            }

            return SBNeu;
        }

        /// <summary>
        ///     Kopiert die Liste.
        /// </summary>
        /// <typeparam name="T">Typ der zu kopierenden Liste</typeparam>
        /// <param name="List">Liste, die kopiert werden soll.</param>
        /// <returns>kopierte Liste von <c>List</c></returns>
        /// <exception cref="ArgumentNullException">wenn die Liste <c>NULL</c> war.</exception>
        public static List<T> Kopiere<T>(this List<T> List) where T : ICloneable
        {
            if (List == null)
                throw new ArgumentNullException("List war NULL");

            var copy = new List<T>(List.Count);

            // Each element is cloned through ICloneable. How deep the copy goes depends on the
            // element's Clone method.
            List.ForEach(item => copy.Add((T)item.Clone()));

            return copy;
        }

        /// <summary>
        ///     Kopiert die Eigenschaften (nicht Felder!) von einem Objekt in ein Anderes mit Reflections.
        /// </summary>
        /// <typeparam name="T">
        ///     Typ der Objekte
        ///     <para>
        ///         Es werden nur die Eigenschaften kopiert, die sowohl in dem einen als auch dem anderen Objekt als Eigenschaft
        ///         vorkommen. Name (Schreibweise), Typ und Attribute müssen dabei übereinstimmen.
        ///     </para>
        /// </typeparam>
        /// <param name="Aktuell">Quellobjekt.</param>
        /// <param name="KopierenZu">Ziel-Objekt.</param>
        public static void KopiereEigenschaftenNach<T>(this T Aktuell, ref T KopierenZu)
        {
            // Types are taken from the runtime objects, so source and target can be different
            // subclasses of T. A property is copied only if its name, PropertyAttributes and type
            // match exactly.
            foreach (var PIAktuell in Aktuell.GetType().GetProperties())
            {
                var NameAktuell = PIAktuell.Name;
                var AttributeAktuell = PIAktuell.Attributes;
                var TypeAktuell = PIAktuell.PropertyType;

                foreach (var PIKopieren in KopierenZu.GetType().GetProperties())
                {
                    var NameKopieren = PIKopieren.Name;
                    var AttributeKopieren = PIKopieren.Attributes;
                    var TypeKopieren = PIKopieren.PropertyType;

                    if (NameAktuell != NameKopieren || AttributeAktuell != AttributeKopieren || TypeAktuell != TypeKopieren || !PIKopieren.CanWrite) continue;

                    // Target properties without a setter are skipped. Indexed properties that match
                    // throw here. No filter on index parameters is applied.
                    PIKopieren.SetValue(KopierenZu, PIAktuell.GetValue(Aktuell));
                }
            }
        }

        /// <summary>
        ///     Kopiert die Felder (nicht Eigenschaften!) von einem Objekt in ein Anderes mit Reflections.
        /// </summary>
        /// <typeparam name="T"> Typ der Objekte.
        ///     <para>
        ///         Es werden nur die Felder kopiert, die sowohl in dem einen als auch dem anderen Objekt als Feld vorkommen.
        ///         Name (Schreibweise), Typ und Attribute müssen dabei übereinstimmen.
        ///     </para>
        /// </typeparam>
        /// <param name="Aktuell">Quellobjekt.</param>
        /// <param name="KopierenZu">Ziel-Objekt.</param>
        public static void KopiereFelderNach<T>(this T Aktuell, ref T KopierenZu)
        {
            //Iterieren über alle Felder vom Objekt AKTUELL
            foreach (var FIAktuell in Aktuell.GetType().GetFields())
            {
                //Namen, Attribute und Type auslesen
                var NameAktuell = FIAktuell.Name;
                // GetFields without binding flags returns only public instance and static fields.
                // Static fields that match are set again on the type.
                var AttributeAktuell = FIAktuell.Attributes;
                var TypeAktuell = FIAktuell.FieldType;
                //Iterieren über alle Felder vom Objekt KOPIERENZU
                foreach (var FIKopieren in KopierenZu.GetType().GetFields())
                {
                    //Namen, Attribute und Type auslesen
                    var NameKopieren = FIKopieren.Name;
                    var AttributeKopieren = FIKopieren.Attributes;
                    var TypeKopieren = FIKopieren.FieldType;
                    //Wenn Namen, Attribute und Type übereinstimmen -> Wert weitergeben
                    if (NameAktuell != NameKopieren || AttributeAktuell != AttributeKopieren || TypeAktuell != TypeKopieren)
                        continue;

                    // KopierenZu is passed by reference, but when T is a value type, SetValue
                    // writes to a boxed copy, so the change does not reach the caller.
                    FIKopieren.SetValue(KopierenZu, FIAktuell.GetValue(Aktuell));
                }
            }
        }

        /// <summary>
        ///     Liste mit den Dateinamen der an eine Mail-Nachricht angehängten Dateien.
        /// </summary>
        /// <param name="Nachricht">Mail-Nachricht, von der die Dateinamen gehohlt werden sollen.</param>
        public static IEnumerable<string> LadeAnhangDateinamen(this MailMessage Nachricht)
        {
            return Nachricht.Attachments.LadeDateiNamen();
        }

        /// <summary>
        /// Lädt die im [Description] Attribut angegebene Beschreibung.
        /// </summary>
        /// <param name="Wert">Wert des Enums aus dem die [Description] geladen werden soll.</param>
        /// <returns>Beschreibung oder NULL</returns>
        public static string LadeBeschreibung(this Enum Wert)
        {
            var Type = Wert.GetType();
            // Enum.GetName returns null for values without a name, such as combined flags, and
            // then the result is null.
            if (Enum.GetName(Type, Wert) is string strWert)
            {
                var FI = Type.GetField(strWert);
                if (FI != null)
                    if (Attribute.GetCustomAttribute(FI, typeof(DescriptionAttribute)) is DescriptionAttribute Beschreibung)
                        return Beschreibung.Description;
            }

            return null;
        }

        public static byte[] LadeBytes(this Bitmap Bild, ImageFormat BildFormat)
        {
            try
            {
                // Saves to memory in the requested format. Any exception from encoding returns
                // null instead of throwing.
                using var MS = new MemoryStream();

                Bild.Save(MS, BildFormat);

                return MS.ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the image into a new Bitmap first. That Bitmap is not disposed here.
        /// </summary>
        public static byte[] LadeBytes(this Image Bild, ImageFormat BildFormat) { return new Bitmap(Bild).LadeBytes(BildFormat); }

        /// <summary>
        /// Lädt die Dateinamen aus einer Mail-Anhangssammlung.
        /// </summary>
        /// <param name="Liste">Anhangssammlung, von der die Dateinamen gehohlt werden sollen.</param>
        public static IEnumerable<string> LadeDateiNamen(this AttachmentCollection Liste)
        {
            // Only attachments whose stream is a FileStream give a name, namely the full path of
            // the stream. Attachments built from other streams are skipped.
            return Liste
                .Select(a => a.ContentStream)
                .OfType<FileStream>()
                .Select(f => f.Name);
        }

        /// <summary>
        /// IList accessors used by SortiereSpeziell.
        /// </summary>
        private static object LadeItem(IList ArrayzumSortieren, int Index) => ArrayzumSortieren[Index];

        /// <summary>
        /// Lädt ein XMLElement von einem Namen in einer Liste
        /// </summary>
        public static XmlNode LadeXMLElementVonNamen(this XmlNodeList Liste, string Name)
        {
            foreach (XmlNode Node in Liste)
            {
                if (Node.NodeType == XmlNodeType.Element && Node.Name == Name) return Node;
            }

            // Returns the first element with the given name. Throws when none exists, unlike the
            // Enthält variant, which returns false.
            throw new ArgumentException("Element " + Name + " in XmlNodeList nicht gefunden");
        }

        public static void Leeeren(this StringBuilder SB)
        {
            if (SB != null)
            {
                SB.Length = 0;
                // Capacity 0 also releases the buffer. Length is set first because Capacity cannot
                // be lower than Length.
                SB.Capacity = 0;
            }
            else
                throw new NullReferenceException("StringBuilder war NULL");
        }

        /// <summary>
        /// Next() returns a value in [0, int.MaxValue), so true needs a value greater than
        /// int.MaxValue / 2.
        /// </summary>
        public static bool NächsteBool(this Random Z) => Z.Next() > int.MaxValue / 2;

        public static decimal Normalisiere(this decimal Wert)
        {
            // Divides by a decimal built from raw bits with scale 28. Dividing changes the stored
            // scale of the result.
            Wert /= new decimal(268435456, 1042612833, 542101086, false, 28);
            return Wert;
        }

        public static StringBuilder ReihenfolgeUmkehren(this StringBuilder SB)
        {
            if (SB is null || SB.Length == 0) // nichts umkehren, ist nicht
                return SB;

            var returnSB = new StringBuilder();

            for (var I = SB.Length - 1; I >= 0; I--) { returnSB.Append(SB[I]); }

            return returnSB;
        }

        /// <summary>
        /// Dictionary enumeration order is not part of its contract. An index out of range returns
        /// default(T) instead of throwing.
        /// </summary>
        public static T SchlüsselVonElementIndex<T, W>(this Dictionary<T, W> Buch, int Index)
        {
            var key = default(T);

            var i = 0;

            foreach (var Item in Buch)
            {
                if (i == Index)
                {
                    key = Item.Key;
                    break;
                }

                i++;
            }

            return key;
        }

        public static T SchlüsselVonWert<T, W>(this Dictionary<T, W> Buch, W Wert)
        {
            var key = default(T);

            foreach (var Item in Buch)
            {
                // Linear search using the default comparer. For a value that appears more than
                // once, the first key in enumeration order wins. If none is found, default(T) is
                // returned.
                if (EqualityComparer<W>.Default.Equals(Item.Value, Wert))
                {
                    key = Item.Key;
                    break;
                }
            }

            return key;
        }

        /// <summary>
        ///     Erstellt ein passendes String-Element für den XMLWriter
        /// </summary>
        /// <param name="Schreiber"></param>
        /// <param name="Name">Name/Tag</param>
        /// <param name="Wert">Wert</param>
        public static void SchreibeTagUndWert(this XmlWriter Schreiber, string Name, string Wert)
        {
            Schreiber.WriteStartElement(Name);

            // A null or empty value still writes the element, with no content between the start
            // and end tags.
            if (!string.IsNullOrEmpty(Wert)) Schreiber.WriteValue(Wert);

            Schreiber.WriteEndElement();
        }

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int SendMessage(IntPtr HWnd, int msg, int WParam, string lParam);

        private const int EM_SETCUEBANNER = 5377;

        public static void SetPlaceholder(this TextBox TB, string PlatzhalterText, bool ZeigenWennFokus = false)
        {
            // Before the handle exists, the call does nothing and the cue text is lost. A WParam
            // of 1 keeps the text visible while the box has focus.
            if (TB.IsHandleCreated) _ = SendMessage(TB.Handle, EM_SETCUEBANNER, ZeigenWennFokus ? 1 : 0, PlatzhalterText);
        }

        private static void SetzeItem(IList ListeZumSortieren, ref object ZuObjekt, int VonIndex) => ZuObjekt = ListeZumSortieren[VonIndex];

        private static void SetzeItem(IList ListeZumSortieren, int ZuIndex, object VonObjekt) => ListeZumSortieren[ZuIndex] = VonObjekt;

        /// <summary>
        ///     Skaliert die Schriftart um den gesamten inneren Rand auszufüllen
        /// </summary>
        /// <param name="Label">Label, welches geändert werden soll</param>
        /// <param name="f">Schriftart, die verwendet werden soll</param>
        /// <param name="OffsetX">Wenn ein Wert größer 0 ist, wird der Rechte Rand überschreiten</param>
        /// <param name="OffsetY">Wenn ein Wert größer 0 ist, wird der Untere Rand überschreiten</param>
        public static void SkaliereSchriftart(this Label Label, Font f, int OffsetX = 0, int OffsetY = 0)
        {
            // The Graphics and Bitmap used for measuring are never disposed, so each call leaves
            // GDI objects until finalization.
            var tmp_SF = Graphics.FromImage(new Bitmap(1, 1)).MeasureString(Label.Text, f);
            var VerhältnisY = (Label.Height + OffsetY) / tmp_SF.Height;
            var VerhältnisX = (Label.Width + OffsetX) / tmp_SF.Width;
            // The smaller ratio wins so the text fits in both directions. For example, a height
            // ratio of 2.0 and a width ratio of 1.5 give 1.5 × f.Size.
            var Verhältnis = VerhältnisY < VerhältnisX ? VerhältnisY : VerhältnisX;
            var Einpassen = f.Size * Verhältnis;
            Label.Font = new(f.FontFamily, Einpassen, f.Style);
        }

        /// <summary>
        ///     Skaliert die Schriftart um den gesamten inneren Rand auszufüllen
        /// </summary>
        /// <param name="Label">Label, welches geändert werden soll</param>
        /// <param name="Breite">Breite, auf die die Schriftart skaliert werden soll</param>
        public static void SkaliereSchriftartZuBreite(this Label Label, float Breite)
        {
            var S = Graphics.FromImage(new Bitmap(1, 1)).MeasureString(Label.Text, Label.Font);
            var Verhältnis = Breite / S.Width;
            var Einpassen = Label.Font.Size * Verhältnis;
            // The new font uses GraphicsUnit.Pixel, while the size comes from the old font's Size
            // in its own unit, so the result depends on that unit.
            Label.Font = new(Label.Font.FontFamily, Einpassen, Label.Font.Style, GraphicsUnit.Pixel, 0);
        }

        /// <summary>
        ///     Sortiert Arraylisten mit coctail sort
        ///     Laufzeitklasse:n(n-1)
        /// </summary>
        public static ArrayList SortiereCocktailSchüttler(this ArrayList ArrayZumSortieren)
        {
            // The elements are cast to int, so the list must hold boxed ints. The list is sorted
            // in place and returned. Sortierung is never read.
            var Sortierung = new ArrayList();
            bool swapped = true;
            int start = 0;
            int end = ArrayZumSortieren.Count;

            while (swapped)
            {
                swapped = false;

                for (int i = start; i < end - 1; ++i)
                {
                    var i0 = (int)ArrayZumSortieren[i];
                    var i1 = (int)ArrayZumSortieren[i + 1];
                    if (i0 > i1)
                    {
                        var t = (int)ArrayZumSortieren[i];
                        ArrayZumSortieren[i] = (int)ArrayZumSortieren[i + 1];
                        ArrayZumSortieren[i + 1] = t;
                        _ = Sortierung.Add(i1);
                        swapped = true;
                    }
                    else
                        _ = Sortierung.Add(i0);
                }

                if (!swapped)
                    break;
                swapped = false;
                --end;

                for (int i = end - 1; i > start; --i)
                {
                    var j = (int)ArrayZumSortieren[i];
                    var t0 = (int)ArrayZumSortieren[i - 1];

                    if (j < t0)
                    {
                        var t1 = (int)ArrayZumSortieren[i];
                        ArrayZumSortieren[i] = ArrayZumSortieren[i - 1];
                        ArrayZumSortieren[i - 1] = t1;
                        swapped = true;
                    }
                }
                start++;
            }

            return ArrayZumSortieren;
        }

        [SuppressMessage("ReSharper", "SuggestVarOrType_Elsewhere")]
        public static IList SortiereSpeziell(this IList ListeZumSortieren)
        {
            // Counting sort over boxed ints, done in place. Null and empty lists are returned as
            // they are.
            if (ListeZumSortieren is null || ListeZumSortieren.Count == 0)
                return ListeZumSortieren;

            object obj_Max = null;
            object obj_Min = null;

            SetzeItem(ListeZumSortieren, ref obj_Max, 0);
            SetzeItem(ListeZumSortieren, ref obj_Min, 0);

            for (var I = 0; I < ListeZumSortieren.Count; I++)
            {
                // Each element only updates the minimum if it did not raise the maximum. Both
                // comparisons use IComparable on the list elements.
                if (VergleicheItems(ListeZumSortieren, I, obj_Max) > 0)
                    SetzeItem(ListeZumSortieren, ref obj_Max, I);
                else if (((IComparable)ListeZumSortieren[I]).CompareTo(obj_Min) < 0)
                    SetzeItem(ListeZumSortieren, ref obj_Min, I);
            }

            // One bucket per value from Min to Max, so the memory used grows with Max - Min. For
            // values 3..7 that is five buckets.
            var ZäheredieOperanzäheln = new ArrayList[(int)obj_Max - (int)obj_Min + 1];

            for (var I = 0; I < ZäheredieOperanzäheln.Length; I++) { ZäheredieOperanzäheln[I] = new(); }

            for (var I = 0; I < ListeZumSortieren.Count; I++)
            {
                ZäheredieOperanzäheln[(int)LadeItem(ListeZumSortieren, I) - (int)obj_Min].Add(LadeItem(ListeZumSortieren, I));
            }

            var Index = 0;
            for (var i = 0; i < ZäheredieOperanzäheln.Length; i++)
            {
                if (ZäheredieOperanzäheln[i].Count > 0)
                {
                    for (var i2 = 0; i2 < ZäheredieOperanzäheln[i].Count; i2++)
                    {
                        // The buckets are written back in ascending order, overwriting the list
                        // from index 0 onward.
                        SetzeItem(ListeZumSortieren, Index, ZäheredieOperanzäheln[i][i2]);
                        Index++;
                    }
                }
            }

            return ListeZumSortieren;
        }

        /// <summary>
        ///     Teilt Zeichenketten in Zeichenketten der Länge N.
        /// </summary>
        public static IEnumerable<string> Teile(this string S, int N)
        {
            if (S is null)
                throw new ArgumentNullException("S war NULL");

            if (N <= 0)
                throw new ArgumentException("Länge darf nicht kleiner oder gleich 0 sein");

            // The last piece can be shorter: "abcde" with N 2 gives "ab", "cd", "e". Empty input
            // yields nothing. Evaluation is deferred, but the argument checks run on first
            // enumeration, not at the call.
            for (var i = 0; i < S.Length; i += N) { yield return S.Substring(i, Min(N, S.Length - i)); }
        }

        [ThreadStatic] private static List<object> ToStringExPfad;

        /// <summary>
        /// Erweitert die ToString() Methode. Die vorherige Implementation führt bei komplexen Objekten nicht zu
        /// einem lesbaren Ergebnis. Diese Erweiterten ToString() verbessert dies deutlich.
        /// </summary>
        /// <param name="O">Das Objekt, welches als String formatiert werden soll.</param>
        /// <returns>Die String-Repräsentation als Liste mit Tupeln im Format [PropertyName="PropertyValue"].</returns>
        [SuppressMessage("ReSharper", "SuggestVarOrType_BuiltInTypes")]
        [SuppressMessage("ReSharper", "SuggestVarOrType_Elsewhere")]
        public static string ToStringEx(this object O)
        {
            // Only public instance properties are listed. Indexed properties make GetValue throw.
            var props = O.GetType().GetProperties();
            var builder = new StringBuilder();
            builder.Append('[');

            for (var i = 0; i < props.Length; i++)
            {
                PropertyInfo? prop = props[i];

                // string
                if (prop.PropertyType == typeof(string))
                {
                    builder.Append($"{prop.Name}=\"{prop.GetValue(O)}\"");
                }
                else switch (prop.PropertyType.GetInterface("IEnumerable"))
                    {
                        // IEnumerable<T> != string
                        case not null when prop.GetValue(O) is IEnumerable<object> iEnumerable:
                            {
                                builder.Append(prop.Name + "={ ");

                                // Count and ElementAt enumerate again on every step, so this loop
                                // is quadratic for lazy sequences.
                                for (var j = 0; j < iEnumerable.Count(); j++)
                                {
                                    var item = iEnumerable.ElementAt(j);

                                    // Recursion without a guard against cycles, so an object graph
                                    // that refers back to itself recurses without end.
                                    builder.Append(item.ToStringEx());

                                    if (j < iEnumerable.Count() - 1)
                                        builder.Append(',');
                                }

                                _ = builder.Append(" }");

                                break;
                            }
                        case not null:
                            break;
                        // Value-type properties take this path. The name is written once, with
                        // the property value, or with O.ToString if reading it fails.
                        case null when prop.PropertyType.IsValueType:
                            {
                                var xxx = O.ToString();

                                try
                                {
                                    xxx = prop.GetValue(O).ToString();
                                }
                                catch (Exception) { }


                                builder.Append(prop.Name + "=" + xxx);
                                break;
                            }
                        default:
                            {
                                // Every non-object type is a subclass of object, so reference
                                // types end up here and are expanded recursively. Null values
                                // write nothing, but the separator is still appended. Values
                                // already being expanded further up also write nothing.
                                switch (prop.PropertyType.IsSubclassOf(typeof(object)))
                                {
                                    case true:
                                        {
                                            var value = prop.GetValue(O);
                                            ToStringExPfad ??= new List<object>();
                                            if (value != null && !ToStringExPfad.Any(x => ReferenceEquals(x, value) || ReferenceEquals(x, O)))
                                            {
                                                ToStringExPfad.Add(O);
                                                try
                                                {
                                                    builder.Append(prop.Name + "=" + value.ToStringEx());
                                                }
                                                finally
                                                {
                                                    ToStringExPfad.RemoveAt(ToStringExPfad.Count - 1);
                                                }
                                            }
                                            break;
                                        }
                                    default:
                                        {
                                            builder.Append($"{prop.Name}={prop.GetValue(O)}");
                                            break;
                                        }
                                }

                                break;
                            }
                    }

                if (i < props.Length - 1)
                    builder.Append(", ");
            }

            builder.Append(']');
            return builder.ToString();
        }

        /// <summary>
        ///     Entfernt alle Leerzeichen vor und nach dem String.
        /// </summary>
        public static StringBuilder Trim(this StringBuilder SB)
        {
            // Trims the end first, so the start trim shifts fewer characters.
            TrimEnd(SB);
            TrimLeft(SB);

            return SB;
        }

        public static StringBuilder Trim(this StringBuilder SB, int Wahl)
        {
            // Removes all whitespace, including inner whitespace, not just the ends. Any Wahl
            // other than 0 leaves SB unchanged.
            if (Wahl == 0)
            {
                bool weiter;
                var i = 0;

                do
                {
                    weiter = false;
                    // After each removal, the scan starts again from the index where the loop
                    // stopped. That index is carried in i.
                    for (var k = i; k < SB.Length; k++, i++)
                    {
                        if (!char.IsWhiteSpace(SB[k])) continue;
                        weiter = true;
                        _ = SB.Remove(k, 1);
                        break;
                    }
                } while (weiter);
            }

            return SB;
        }

        /// <summary>
        ///     Entfernt alle Leerzeichen am Ende des Strings.
        /// </summary>
        public static StringBuilder TrimEnd(this StringBuilder SB)
        {
            if (SB is not null && SB.Length != 0)
            {
                var i = SB.Length - 1;

                for (; i >= 0; i--)
                {
                    if (!char.IsWhiteSpace(SB[i]))
                        break;
                }

                // Only shortens when trailing whitespace exists. An all-whitespace builder ends
                // with Length 0 because i becomes -1.
                if (i < SB.Length - 1)
                    SB.Length = i + 1;
            }

            return SB;
        }

        /// <summary>
        ///     Entfernt alle Leerzeichen am Anfang vom String
        /// </summary>
        public static StringBuilder TrimLeft(this StringBuilder SB)
        {
            if (SB is null || SB.Length == 0) // nichts entfernen, ist nicht
                return SB;

            var i = 0;
            // i counts the leading whitespace characters, then removes them in a single Remove
            // call.
            for (var j = 0; j < SB.Length; i++, j++)
            {
                if (!char.IsWhiteSpace(SB[j])) break;
            }

            if (i > 0) SB.Remove(0, i);

            return SB;
        }

        public static StringBuilder UnterZeichenkette(this StringBuilder InputSB, int Index) { return new(InputSB.ToString(Index, InputSB.Length - Index)); }

        public static StringBuilder UnterZeichenkette(this StringBuilder InputSB, int Index, int Länge) { return new(InputSB.ToString(Index, Länge)); }

        private static int VergleicheItems(IList ListeZumSortieren, int Index1, object O) =>
            ((IComparable)ListeZumSortieren[Index1]).CompareTo(O);

        /// <summary>
        ///     Vergrößert das Rechteck um die gegebene Breite und Höhe.
        /// </summary>
        public static Rectangle Vergrößere(this Rectangle Rect, Size Größe)
        {
            // Rectangle is a struct, so this changes a copy and returns it. Inflate grows each
            // side, so the width increases by 2 × Breite.
            Rect.Inflate(Größe.Width, Größe.Height);
            return Rect;
        }

        /// <summary>
        ///     Vergrößert das Rechteck um die gegebene Breite und Höhe.
        /// </summary>
        public static Rectangle Vergrößere(this Rectangle Rect, int Breite, int Höhe)
        {
            Rect.Inflate(Breite, Höhe);
            return Rect;
        }

        /// <summary>
        ///     Verschiebt die linke obere Ecke des rechtecks um die gegebenen X und Y Koordinaten.
        /// </summary>
        /// <returns>Die neue Position des Rechtecks.</returns>
        /// <param name="X">Die Menge, um die Daten nach links oder rechts bewegt werden soll.</param>
        /// <param name="Y">Die Menge, um die Daten nach unten oder oben verschoben werden sollen.</param>
        public static Rectangle Verschiebe(this Rectangle Rect, int X, int Y)
        {
            Rect.Offset(X, Y);
            return Rect;
        }

        public static string VonBase64(this string S)
        {
            // The input must be valid Base64 and the bytes must be UTF-8. Invalid bytes turn into
            // replacement characters.
            var bs = Convert.FromBase64String(S);
            return Encoding.UTF8.GetString(bs);
        }

        /// <summary>
        /// Wartet mit Timeout bis die Bedingung eintritt
        /// </summary>
        /// <param name="Bedingung">Bedingung, auf die gewartet wird</param>
        /// <param name="Frequenz">Wartezeit in Millisekunden zwischen den Prüfungen</param>
        /// <param name="Auszeit">-1 ist unendlich</param>
        /// <exception cref="TimeoutException"></exception>
        public static async Task WarteBis(this Func<bool> Bedingung, int Frequenz = 25, int Auszeit = -1)
        {
            // Polls on a thread-pool task, so Bedingung is not called on the UI thread. With a
            // timeout, the polling keeps running after the exception is thrown.
            Task waitTask = Task.Run(async () =>
            {
                while (!Bedingung()) await Task.Delay(Frequenz);
            });

            // With Auszeit -1, Task.Delay never completes, so this waits until the condition
            // holds.
            if (waitTask != await Task.WhenAny(waitTask,
                    Task.Delay(Auszeit)))
                throw new TimeoutException();
        }

        /// <summary>
        ///     Updated die Referenz des aktuellen Image, damit Änderung verändert werden kann.
        /// </summary>
        /// <param name="PictureBox">Die PictureBox, zu der das Bild hinzugefügt werden soll</param>
        /// <param name="Bild">Bild</param>
        public static void WechsleBild(this PictureBox PictureBox, Image Bild)
        {
            // Equals compares references by default, so setting the same image again does nothing.
            if (PictureBox.Image != null && PictureBox.Image.Equals(Bild)) return;

            if (Bild == null)
            {
                PictureBox.Image = null;
                PictureBox.Invalidate();
                return;
            }

            if (PictureBox.Image == null)
            {
                // Stores a clone, so the PictureBox owns its image and the caller can dispose
                // Bild.
                PictureBox.Image = (Image)Bild.Clone();
            }
            else
            {
                // The old image is disposed before the new clone is set. Any other holder of the
                // old image reference is left with a disposed image.
                PictureBox.Image.Dispose();
                PictureBox.Image = null;
                PictureBox.Image = (Image)Bild.Clone();
            }

            PictureBox.Invalidate();
        }

        /// <summary>
        /// Uses the same enumeration-order index as SchlüsselVonElementIndex. An index out of range
        /// returns default(W).
        /// </summary>
        public static W WertVonElementIndex<T, W>(this Dictionary<T, W> Buch, int Index)
        {
            var value = default(W);

            var i = 0;

            foreach (var Item in Buch)
            {
                if (i == Index)
                {
                    value = Item.Value;
                    break;
                }

                i++;
            }

            return value;
        }

        /// <summary>
        ///     Liefert alle Nodes aus <c>Liste</c> für die Funktion <c>Funktion</c> zutrifft.
        /// </summary>
        /// <param name="Liste">Liste mit Nodes, welche durchgesucht werden soll.</param>
        /// <param name="Funktion">
        ///     Funktion, welcher aufgerufen wird und entscheidet, ob die Funktion in der Rückgabeliste des
        ///     Include soll.
        /// </param>
        /// <returns> Liefert eine Liste von Nodes, welche der Funktion <c>Funktion</c> entsprechen. </returns>
        /// <exception cref="ArgumentException"> Ein Argument war NULL</exception>
        public static List<XmlNode> Wo(this XmlNodeList Liste, Func<XmlNode, bool> Funktion)
        {
            if (Liste is null || Funktion is null)
                throw new ArgumentException("Ein Argument war NULL");

            var l = new List<XmlNode>();

            foreach (XmlNode node in Liste) { if (Funktion(node)) l.Add(node); }

            return l;
        }

        /// <summary>
        ///     Methode um auf eine List<see cref="ArrayList"/> zu filtern.
        ///     Ist eigentlich nur ein Alias von <see cref="Enumerable.Where{TSource}(IEnumerable{TSource}, Func{TSource, bool})"/> ausgelegt für <see cref="ArrayList"/> Types
        /// </summary>
        public static ArrayList Wo(this ArrayList Liste, Func<object, bool> Prädikat)
        {
            var Ergeb = new ArrayList();

            foreach (var Thing in Liste)
            {
                if (Prädikat(Thing))
                    Ergeb.Add(Thing);
            }

            return Ergeb;
        }

        public static object[] ZuArray(this IList Liste)
        {
            var Array = new object[Liste.Count];

            for (var i = 0; i < Liste.Count; i++) { Array[i] = Liste[i]; }

            return Array;
        }

        public static T[] ZuArray<T>(this IList IListe)
        {
            if (IListe is null)
                throw new ArgumentNullException("iList war NULL");

            var Array = new T[IListe.Count];

            // Each element is cast directly, so an element of the wrong type throws
            // InvalidCastException, and a null element throws when T is a value type.
            for (var i = 0; i < IListe.Count; i++) { Array[i] = (T)IListe[i]; }

            return Array;
        }

        public static string ZuBase64(this string S)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(S));
        }

        public static string ZUDebugZeichenkette(this Thread Thread)
        {
            return $"{Thread.Name} (ID {Thread.ManagedThreadId}): [Priority={Thread.Priority}, State={Thread.ThreadState}" +
                   $", ExecutionContext={Thread.ExecutionContext}, IsAlive={Thread.IsAlive}, IsBackground={Thread.IsBackground}, " +
                   $"IsThreadPoolThread={Thread.IsThreadPoolThread}, CurrentCulture={Thread.CurrentCulture}]";
        }

        /// <summary>
        ///     Wandelt eine ArrayList in eine Liste um.
        /// </summary>
        /// <typeparam name="T">Typangabe für die zurückgelieferte Liste.</typeparam>
        /// <param name="ArrayListe">ArrayList, die in eine Liste gewandelt werden soll.</param>
        /// <returns>
        ///     Eine Liste mit allen Referenzen der ArrayListe, deren Typ zu <c>T</c> passt.
        /// </returns>
        /// <exception cref="ArgumentNullException">Die Old ArrayList war NULL!</exception>
        public static List<T> ZuGenerischenListe<T>(this ArrayList ArrayListe)
        {
            if (ArrayListe is null)
                throw new ArgumentNullException("ArrayList war NULL!");

            var t = typeof(T);

            var list = new List<T>(ArrayListe.Count);

            foreach (var item in ArrayListe)
            {
                // This checks whether the item's type can be assigned to T. A null item throws.
                if (t.IsAssignableFrom(item.GetType()))
                    list.Add((T)item);
            }

            return list;
        }

        /// <summary>
        ///     Wandelt eine iList in eine Liste um.
        /// </summary>
        /// <typeparam name="T">Typangabe für die zurückgelieferte Liste.</typeparam>
        /// <param name="IListe">iList, die in eine Liste gewandelt werden soll.</param>
        /// <returns>
        ///     Eine Liste mit allen Referenzen der iList.
        /// </returns>
        /// <exception cref="ArgumentNullException">Die iList war NULL!</exception>
        public static List<T> ZuListe<T>(this IList IListe)
        {
            if (IListe is null)
                throw new ArgumentNullException("iList war NULL");

            var l = new List<T>(IListe.Count);

            // The foreach casts each element to T, so an element of the wrong type throws.
            foreach (T t in IListe) { l.Add(t); }

            return l;
        }

        public static SynchronizedCollection<T> ZuSynchronisierendListe<T>(this IEnumerable<T> Liste, object SyncWurzel)
        {
            // The collection locks on SyncWurzel and copies the elements of Liste.
            return new(SyncWurzel, Liste);
        }

        /// <summary>
        ///     Prüft, ob die Objekt in Inklusiven Grenzen liegt.
        /// </summary>
        public static bool Zwischen<T>(this T Aktuell, T Unten, T Oben) where T : IComparable<T>
        {
            return Aktuell.Zwischen(Unten, Oben, true, true);
        }

        /// <summary>
        ///     Prüft, ob die Objekt in den Grenzen liegt.
        /// </summary>
        public static bool Zwischen<T>(this T Aktuell, T Unten, T Oben, bool LinksInklusiv, bool RechtsInklusiv) where T : IComparable<T>
        {
            if (Aktuell == null)
                throw new ArgumentNullException("Objekt war NULL");

            if (Unten == null || Oben == null)
                throw new ArgumentNullException("Eine oder beide der Grenzen waren NULL.");

            // The exclusive bounds check CompareTo for exactly -1 or 1, so comparers that return
            // other magnitudes make an exclusive bound never match.
            return (LinksInklusiv ? Unten.CompareTo(Aktuell) <= 0 : Unten.CompareTo(Aktuell) == -1) &&
                   (RechtsInklusiv ? Oben.CompareTo(Aktuell) >= 0 : Oben.CompareTo(Aktuell) == 1);
        }
    }
}
