using System;
using FiBuModul.Steuerschlüssel;

namespace WaWi.Belege.Interfaces
{
  /// <summary>
  ///  Nimmt bis zu drei Steuerschlüsselklassen auf.
  /// </summary>
  public class Steuerschlüsselwrapper
  {
    private Steuerschlüssel[] ss;
    /// <summary>
    /// Default-Konstruktor.
    /// </summary>
    public Steuerschlüsselwrapper()
    {
      this.ss = new Steuerschlüssel[3];
    }

    /// <summary>
    /// Indexes outside 0 to 2 throw the array's IndexOutOfRangeException.
    /// </summary>
    public Steuerschlüssel this[int i]
    {
      get
      {
        return ss[i];
      }
      set
      {
        ss[i] = value;
      }
    }

    public int Length
    {
      get
      {
        return this.ss.Length;
      }
    }

    public System.Collections.IEnumerator GetEnumerator() { return this.ss.GetEnumerator(); }

    /// <summary>
    /// Die SS als Array.
    /// </summary>
    public Steuerschlüssel[] ToArray()
    {
      // Shallow copy: the array is new, the tax key objects are shared.
      Steuerschlüssel[] tmpSS = (Steuerschlüssel[])this.ss.Clone();
      return tmpSS;
    }
  }
}
