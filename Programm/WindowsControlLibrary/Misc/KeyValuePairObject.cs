using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WindowsControlLibrary.Misc;

	/// <summary>
	/// <para>
	/// Hilfsfunktionen zum Binden von Listen mit KeyValuePairObject-Einträgen an ListControls.
	/// </para>
	/// <example>
	/// Beispiel: var L = new List&lt;KeyValuePairObject&lt;int, string&gt;&gt;();
	/// </example>
	/// </summary>
	public static class KeyValuePairObject
	{
    /// <summary>
    /// Setzt den SelectedIndex auf -1 und die DataSource der Instanz auf null.
    /// </summary>
    /// <param name="C"></param>
    public static void ClearDataBinding(ListControl C)
    {
      // Together these leave the control with no items and no selection.
      C.SelectedIndex = -1;
      C.DataSource = null;
    }

    /// <summary>
    /// Bindet L an C (DisplayMember "Value", ValueMember "Key").
    /// </summary>
    /// <param name="C"></param>
    /// <param name="L"></param>
    public static void SetDataBinding(
      ListControl C, 
      IList L)
    {
      //setzt auf null, weil die Bindfunktionen nicht immer aufgerufen werden (DataSource Identisch)
      C.DataSource = null;
      // The member names must match the Key and Value properties of KeyValuePairObject<T1, T2>.
      // They are set before DataSource so the new list is bound with them.
      C.DisplayMember = DisplayMember;
      C.ValueMember = ValueMember;
      C.DataSource = L;
    }

    /// <summary>
    /// Names the Value property; renaming that property breaks the binding without a compile error.
    /// </summary>
    public static readonly string DisplayMember = "Value";

		/// <summary>
		/// Wert, der/die festgelegt wird zur Identifikation des Value lautet: "Key"
		/// </summary>
		public static readonly string ValueMember = "Key";
	}

	/// <summary>
	/// <para>
	/// Implementierung eines Key-Value-Paars.
	/// Wird genutzt um die KeyValuePairObject-Klasse nutzen zu können.
	/// </para>
	/// <example>
	/// Beispiel 1:
	/// var L = new List&lt;KeyValuePairObject&lt;int, string&gt;&gt;();
	/// Beispiel 2:
	/// KeyValuePairObject&lt;int, string&gt; kv = new KeyValuePairObject&lt;int, string&gt;(0, "Null");
	/// </example>
	/// </summary>
	/// <typeparam name="T1">Key (Identifikation)</typeparam>
	/// <typeparam name="T2">Value (Wert)</typeparam>
	public class KeyValuePairObject<T1, T2>
	{
    /// <summary>
    /// Initialisiert die Klasse.
    /// </summary>
    /// <param name="Key">Key (Identifikation)</param>
    /// <param name="Value">Value (Wert)</param>
    public KeyValuePairObject(T1 Key, T2 Value)
    {
      // Key and Value are get-only, so a pair never changes after construction.
      this.Key = Key;
      this.Value = Value;
    }

    /// <summary>
    /// <para>Eine Eigenschaft vom Typ T1.</para>
    /// <para>Typ wird durch generischen Parameter festgelegt (z.B. bei "new KeyValuePairObject&lt;int, string&gt;()", </para>
    /// <para>wäre der Typ für Key int und für Value string).</para>
    /// </summary>
    public T1 Key { get; }

    /// <summary>
    /// <para>Eine Eigenschaft vom Typ T2.</para>
    /// <para>Typ wird durch generischen Parameter festgelegt (z.B. bei "new KeyValuePairObject&lt;int, string&gt;()", </para>
    /// <para>wäre der Typ für Key int und für Value string).</para>
    /// </summary>
    public T2 Value { get; }

		/// <summary>
		/// Funktion ermöglicht das Ausgeben des zurzeit bestehenden Value.
		/// Wert muss kein String sein, wird aber zu einem umgewandelt.
		/// </summary>
		/// <returns>
		/// Value oder "" bei ToString() = NULL (existiert kein gültiger Rückgabestring).
    /// </returns>
		public override string ToString()
		{
      // A null Value, or a ToString that returns null, gives an empty string.
      return Value?.ToString() ?? "";
		}

    /// <summary>
    /// Vergleichsfunktion für zwei Objekte vom Typ KeyValuePairObject.
    /// </summary>
    /// <param name="X">KeyValuePairInstanz</param>
    /// <param name="Y">KeyValuePairInstanz</param>
    /// <returns>Ergebnis des Ordinalvergleichs der ToString()-Werte</returns>
    public static int Compare(
      KeyValuePairObject<T1, T2> X, 
      KeyValuePairObject<T1, T2> Y)
    {
      // Compares the displayed text ordinally, ignoring Key and culture, so "Z" sorts before "a".
      // It fits Comparison<T> for List.Sort; a null argument throws NullReferenceException.
      return string.CompareOrdinal(X.ToString(), Y.ToString());
    }
	}
