using System;
using System.Globalization;

namespace WindowsControlLibrary.Misc;

	/// <summary>
	/// Math functions for prices, taxes and discounts, rounding, splitting of floats/decimals,
	/// converting of objects and a Clamp function.
	/// </summary>
	public static class FMath
	{
		/// <summary>
		/// Rechnet einen Bruttobetrag (Betrag) auf Netto um.
		/// </summary>
		/// <param name="Betrag"></param>
		/// <param name="Steuersatz">0 bis 100</param>
		/// <returns></returns>
		public static decimal BruttoSteuernAbschlagen(decimal Betrag, decimal Steuersatz)
		{
			// No rounding: 119 at 19 percent gives 119 / 1.19 = 100, but 100 at 19 percent keeps
			// every decimal place of 84.0336...
			return (Betrag / (1 + Steuersatz / 100));
		}

		/// <summary>
		/// Berechnet einen korrigierten Kurs. Der Betrag in der jeweils anderen Währung wird mit dem alten Kurs
		/// berechnet und auf 2 NKS gerundet; der neue Kurs ergibt sich aus dem Verhältnis beider Beträge (8 NKS).
		/// </summary>
		/// <param name="Gesamtbetrag"></param>
		/// <param name="AlterKurs"></param>
		/// <param name="IstMandentenwährung"></param>
		/// <returns></returns>
		public static decimal KursPrüfenUndKorrigieren(decimal Gesamtbetrag, decimal AlterKurs, bool IstMandentenwährung)
		{
			// A rate of 0 would divide by zero when converting into the other currency.
			if (AlterKurs == 0)
				throw new Exception("Ein Kurs von 0 ist unzulässig.");

			decimal Summe1;
			decimal Fremdsumme1;

			// Example: Gesamtbetrag 10 and AlterKurs 1.2345 give Summe1 = Round(12.345) = 12.35
			// and a new rate of 12.35 / 10 = 1.235.
			if (IstMandentenwährung)
			{
				Fremdsumme1 = Gesamtbetrag;
				Summe1 = Round(Fremdsumme1 * AlterKurs);
			}
			else
			{
				Summe1 = Gesamtbetrag;
				// If this rounds to 0, for a small Summe1 and a large rate, no ratio can be
				// formed and the old rate is kept.
				Fremdsumme1 = Round(Summe1 / AlterKurs);
			}
			if (Fremdsumme1 == 0)
				return AlterKurs;
			return Round(Summe1 / Fremdsumme1, 8);
		}

		/// <summary>
		/// Berechnet die Marge aus EK und VK.
		/// </summary>
		/// <param name="EK">ohne MWSt</param>
		/// <param name="VK">ohne MWSt</param>
		/// <returns>Prozentangabe zwischen 0 bis 100.0</returns>
		public static decimal Marge(decimal EK, decimal VK)
		{
			// Margin on the selling price: EK 80 and VK 100 give 20. EK above VK gives a negative
			// value, and VK 0 returns 0 instead of dividing.
			return !(VK == 0) ? ((1 - EK / VK) * 100) : VK;
		}

		/// <summary>
		/// Berechnet die Marge aus Rohgewinn und VK (100 * RG / VK).
		/// </summary>
		/// <param name="RG"></param>
		/// <param name="VK"></param>
		/// <returns></returns>
		public static decimal MargeVonRohgewinn(decimal RG, decimal VK)
		{
			// RG 25 and VK 200 give 12.5; VK 0 returns 0.
			return !(VK == 0) ? ((100 * RG / VK)) : VK;
		}

    /// <summary>
    /// Rechnet den angegebenen Nettobetrag um den angegebenen Steuersatz auf Brutto auf.
    /// </summary>
    /// <param name="Betrag"></param>
    /// <param name="Steuersatz">0 bis 100</param>
    /// <returns></returns>
    public static decimal NettoSteuernAufschlagen(decimal Betrag, decimal Steuersatz)
    {
      // No rounding is applied: 100 at 19 percent gives 119.
      return (Betrag * (1 + (Steuersatz / 100)));
    }

    /// <summary>
    /// Rechnet den angegebenen Preis um einen angegebenen Prozentsatz ab.
    ///
    /// Beispiel Rabattierung:
    /// Ausgangspreis pro Stk.:     210€             100%
    /// Rabattsatz:                 10%
    /// Rabattbetrag:                            21€
    /// Rabattierter Preis:                    189€      90%
    /// </summary>
    /// <param name="preis"></param>
    /// <param name="prozentwert"></param>
    /// <returns></returns>
    public static decimal ProzentAbschlagen(decimal preis, decimal prozentwert)
    {
      // 210 with 10 percent gives 189, and more than 100 percent gives a negative price.
      return (preis * (1 - prozentwert / 100));
    }

    public static decimal ProzentAbschlagenUmkehren(decimal Preis, decimal Prozentwert)
    {
      // Reverses ProzentAbschlagen: 189 with 10 percent gives 210. At exactly 100 percent every
      // price was reduced to 0, so no original can be recovered.
      if (Prozentwert != 100)
        return (Preis / (1 - Prozentwert / 100));
      else
        return 0;             // do not use NaN
    }

    /// <summary>
    /// Rechnet den angegebenen Betrag auf einen angegebenen Prozentsatz auf.
    /// Beispiel:
    /// Preis          Prozent  Wert  
    /// 10000        *  35          = 3500
    /// =10000+3500                 =13500
    /// </summary>
    /// <param name="Preis"></param>
    /// <param name="Prozentwert"></param>
    /// <returns></returns>
    public static decimal ProzentAufschlagen(decimal Preis, decimal Prozentwert)
    {
      return Preis * (1 + Prozentwert / 100);
    }

    /// <summary>
    /// Rabatt relativ zu Preis1
    /// </summary>
    /// <param name="Preis1"></param>
    /// <param name="Preis2"></param>
    /// <returns></returns>
    public static decimal RabattBerechnen(decimal Preis1, decimal Preis2)
    {
      // Discount of Preis2 relative to Preis1: 100 and 80 give 20. Preis2 above Preis1 gives a
      // negative value, and Preis1 0 returns 0.
      return !(Preis1 == 0) ? 100 * (1 - (Preis2 / Preis1)) : Preis1;
    }

    /// <summary>
    /// Rundet auf 2 NKS, leitet an Round(decimal, int, RoundMode) weiter.
    /// </summary>
    /// <param name="Val"></param>
    /// <returns></returns>
    public static decimal Round(decimal Val)
    {
      return Round(Val, 2, RoundMode.Default);
    }

    /// <summary>
    /// Rundet auf Decimals NKS, leitet an Round(decimal, int, RoundMode) weiter.
    /// </summary>
    /// <param name="Val"></param>
    /// <param name="Decimals"></param>
    /// <returns></returns>
    public static decimal Round(decimal Val, int Decimals)
    {
      return Round(Val, Decimals, RoundMode.Default);
    }

		/// <summary>
		/// Rundet einen decimal.
		/// _Default_: Der decimal-Wert wird mit System.Decimal.Round() gerundet. 'Mittelpunkt-Werte' (1,5) werden
		/// vom Nullpunkt weggerundet. Anschließend werden nachfolgende Nullen entfernt.
		/// 
		/// _AtLeastOneCent_: Nur mit 2 NKS zulässig. Ein Wert ungleich 0, der auf 0 gerundet würde,
		/// ergibt 0,01 bzw. -0,01.
		/// </summary>
		/// <param name="Val"></param>
		/// <param name="Decimals"></param>
		/// <param name="RoundMode"></param>
		/// <returns></returns>
    public static decimal Round(
      decimal Val, 
      int Decimals, 
      RoundMode RoundMode)
		{
      // Checked before anything else, so even a zero value with the wrong precision throws.
      if ((RoundMode == RoundMode.AtLeastOneCent) && (Decimals != 2))
        throw new ArgumentException(
          "RoundMode.AtLeastOneCent darf nur mit 2 NKS verwendet werden");

      // In this mode only zero stays 0; any other value ends up at least one cent in magnitude.
      if (RoundMode == RoundMode.AtLeastOneCent && Val == 0)
        return 0;

      // Erste Stufe: normales Runden, Mittelpunkt vom Nullpunkt weg:
      // 0.125 -> 0.13
      decimal DVal = decimal.Round(Val, Decimals, MidpointRounding.AwayFromZero);

      // Zweite Stufe: Division durch 1,0 (28 NKS) entfernt nachfolgende Nullen:
      // 1.50 -> 1.5
      DVal /= new decimal(268435456, 1042612833, 542101086, false, 28);

      // letzter Schritt AtLeastOneCent: 0.01 oder -0.01:
      // 0.0001 -> 0.01
      // -0.0001 -> -0.01
      if ((RoundMode == RoundMode.AtLeastOneCent) && DVal == 0)
        DVal = Val < 0 ? new decimal(1, 0, 0, true, 2) : new decimal(1, 0, 0, false, 2);

      return DVal;
		}

    /// <summary>
    /// Rundet auf 2 NKS mit RoundMode.AtLeastOneCent.
    /// </summary>
    /// <param name="Val"></param>
    /// <returns></returns>
    public static decimal Round_1c(this decimal Val)
    {
      return Round(Val, 2, RoundMode.AtLeastOneCent);
    }

    /// <summary>
    /// Rundet mit RoundMode.AtLeastOneCent.
    /// </summary>
    /// <param name="Val"></param>
    /// <param name="Decimals"></param>
    /// <returns></returns>
    public static decimal Round_1c(decimal Val, int Decimals)
    {
      return Round(Val, Decimals, RoundMode.AtLeastOneCent);
    }

    /// <summary>
    /// Gibt den absoluten Wert des Prozentsatz zum Betrag Betrag zurück.
    /// </summary>
    /// <param name="Betrag">zu betrachtender Geldwert</param>
    /// <param name="Prozentsatz">prozentualer Anteil am gegebenen Geldwert</param>
    /// <returns>Gibt den absoluten Wert des Prozentsatz</returns>
    public static decimal SkontoBerechnen(decimal Betrag, decimal Prozentsatz)
    {
      // Unrounded: 200 with 3 percent gives 6, and 199.99 gives 5.9997.
      return ((Betrag * Prozentsatz) / 100);
    }

		/// <summary>
    /// <para>
		/// Generisch verfügbare Clamp-Funktion. Wird verwendet, um einen Wert zwischen einem Minimal- und einem Maximalwert zu klemmen.
		/// Wichtig: min muss vor max angegeben werden, falls der umgekehrte Fall zutrifft, werden min und max automatisch vertauscht.
    /// </para>
    /// <example>
    /// <code>
    /// decimal a = 1.876m;
    /// decimal min = 0.0m;
    /// decimal max = 1.0m;
    /// 
    /// a = FMath.Clamp(a, min, max);
    /// </code>
    /// </example>
    /// </summary>
    /// <typeparam name="T">Generischer Parameter (Datentyp)</typeparam>
    /// <param name="val">Zu klemmender Wert</param>
    /// <param name="min">Minimum</param>
    /// <param name="max">Maximum</param>
    /// <returns></returns>
		public static T Clamp<T>(T val, T min, T max) where T : IComparable<T>
		{
			// Equal bounds return that bound without looking at val.
			if (min.CompareTo(max) == 0)
				return min;

			// Reversed bounds are swapped, so Clamp(5, 10, 0) acts like Clamp(5, 0, 10). The test
			// matches a CompareTo result of exactly -1.
			if (max.CompareTo(min) == -1)
			{
				T t = max;
				max = min;
				min = t;
			}

			if (val.CompareTo(min) < 0)
				return min;
			return val.CompareTo(max) > 0 ? max : val;
		}

    /// <summary>
    /// Generische Funktion um sicher von einem Objekt oder null konvertieren zu können.
    /// Ist das Objekt DBNull.Value oder null wird default(T) zurückgegeben.
    /// Sollte ein anderer Wert als der erwartete im Objekt drin sein, wird eine Exception
    /// vom Typ System.InvalidCastException geworfen.
    /// </summary>
    /// <typeparam name="T">Generischer Typ</typeparam>
    /// <param name="O">In zu konvertierendes Objekt</param>
    /// <returns></returns>
    public static T Convert<T>(object O)
    {
      // The cast unboxes, so it needs the exact type: a boxed int read as long throws
      // InvalidCastException instead of converting.
      if (O == null || O is DBNull)
        return default(T);

      return (T)O;
    }

    /// <summary>
    /// Generische Funktion um sicher von einem Objekt oder null konvertieren zu können.
    /// Ist das Objekt DBNull.Value oder null wird DefaultValue zurückgegeben.
    /// Sollte ein anderer Wert als der erwartete im Objekt drin sein, wird eine Exception
    /// vom Typ System.InvalidCastException geworfen.
    /// </summary>
    /// <typeparam name="T">Generischer Typ</typeparam>
    /// <param name="O">In zu konvertierendes Objekt</param>
    /// <param name="DefaultValue">Wert welcher zurückgegeben wird falls O null oder DBNull.Value ist.</param>
    /// <returns></returns>
    public static T Convert<T>(object O, T DefaultValue)
    {
      // The same exact-type rule applies, and DefaultValue replaces only null and DBNull, never a
      // value of the wrong type.
      if (O == null || O is DBNull)
        return DefaultValue;

      return (T)O;
    }

    /// <summary>
    /// Schneidet Ziffern von D ab.
    /// Ist der Betrag von D mindestens 10^Power, wird die letzte Vorkommastelle auf 0 gesetzt.
    /// Sonst wird D um höchstens Power-1 Stellen verschoben, bis er mindestens 10^(Power-1) ist,
    /// abgeschnitten und wieder zurückgeschoben.
    /// 
    /// Beispiele
    /// D = 12345 mit Power=2: Ergebnis 12340
    /// D = 1.2345 mit Power=3: Ergebnis 1.23
    /// </summary>
    /// <param name="D"></param>
    /// <param name="Power">0 bis 28</param>
    /// <returns></returns>
    public static decimal TruncateLastDigits(decimal D, int Power)
    {
      // The range 0 to 28 matches the largest decimal scale and keeps 10^Power within decimal
      // range.
      if ((Power < 0) || (Power > 28)) // max. 28 Stellen
        throw new ArgumentOutOfRangeException("Argument 'power' ist kleiner 0 oder größer 28.");

      // operiere immer auf positiven Werten
      decimal val;
      bool blnSet;

      if (D == 0)
        return D;

      // The digits are worked on the magnitude and the sign is restored after truncating, so
      // -1.2345 with Power 3 gives -1.23.
      if (D < 0)
      {
        blnSet = true;
        val = decimal.Negate(D);
      }
      else
      {
        blnSet = false;
        val = D;
      }

      // Power 3 gives 1000, so values below 1000 keep 3 significant digits, and NKSPowerTenDiv10
      // (100) is the level the loop shifts up to.
      decimal NKSPowerTen = Math.Truncate((decimal)Math.Pow(10, Power));
      decimal NKSPowerTenDiv10 = NKSPowerTen / 10;
      decimal NKSPowerTenDiv100000 = NKSPowerTenDiv10 / 100000;

      int Shifted = 0; // wie oft die Position geshiftet wurde um auf das Ergebnis zu kommen.

      // At or above 10^Power only the last integer digit is cut and the fraction dropped: 12345
      // with Power 2 becomes 1234.5, then 1234, then 12340.
      if (val >= NKSPowerTen)
      {
        val = val / 10;
        Shifted = -1;
      }
      else
      {
        // At most Power-1 shifts are made: 1.2345 with Power 3 becomes 123.45 after two shifts and
        // ends as 1.23. A value too small to reach 10^(Power-1) in that many shifts truncates to
        // 0, e.g. 0.001 with Power 3.
        for (int i = 0; (i < (Power - 1)) && (val < NKSPowerTenDiv10); i++)
        {
          // bei sehr kleinen Werten wird um 6 Stellen auf einmal verschoben
          if (val < NKSPowerTenDiv100000 && ((i + 5) < (Power - 1)))
          {
            // This only fires when val is below 10^(Power-6), so after multiplying by 10^6 it is
            // still below 10^Power. i += 5 plus the loop step counts six shifts.
            val *= 1000000;
            Shifted += 6;
            i += 5;
          }
          else
          {
            val *= 10;
            Shifted += 1;
          }
        }
      }

      val = blnSet ? decimal.Negate(Math.Truncate(val)) : Math.Truncate(val);

      // The value lay below the digits that are kept; zero needs no shifting back.
      if (val == 0)
        return val;

      // Position wieder einpassen wie sie zuvor war.
      if (Shifted == -1)
      {
        val *= 10;
      }
      else
      {
        // Divides by 10^Shifted in total, in steps of 10^6 while more than five shifts remain:
        // Shifted 7 divides by 10^6 and then by 10.
        for (int i = 0; i < Shifted; i++)
        {
          if (Shifted - i > 5)
          {
            val /= 1000000;
            i += 5;
          }
          else
            val /= 10;
        }
      }

      return val;
    }

		/// <summary>
		/// Berechnet die VK aus EK und Marge.
		/// </summary>
		/// <param name="EK"></param>
		/// <param name="Marge"></param>
		/// <returns></returns>
		public static decimal VkVonMarge(decimal EK, decimal Marge)
		{
			// EK 80 and Marge 20 give -8000 / -80 = 100; Marge 100 throws DivideByZeroException.
			return (EK * (-100)) / (Marge - 100);
		}

		/// <summary>
		/// Prüft, ob Wert1 mindestens so viele Stellen hat wie Wert2.
		/// Verglichen wird jeweils das Maximum aus Anzahl der Vorkommastellen und Anzahl der Nachkommastellen.
		/// </summary>
		/// <param name="Wert1"></param>
		/// <param name="Wert2"></param>
		/// <returns></returns>
		public static bool Wert1GenauerWert2(decimal Wert1, decimal Wert2)
		{
			// Counts the integer digits from the invariant text, where an integer part of 0 counts
			// as no digits: 12.345 gives 2.
			var vorkommastellenEinstellig = Math.Abs(Math.Truncate(Wert1)).ToString(CultureInfo.InvariantCulture) == "0" ? 0 : Math.Abs(Math.Truncate(Wert1)).ToString(CultureInfo.InvariantCulture).Length;
			// The fraction prints as "0.xxx", so its length minus 2 is the number of decimal
			// places: 12.345 gives 3. No fraction prints "0" and gives 0.
			var nachkommastellen = Math.Abs(Wert1 % 1).ToString(CultureInfo.InvariantCulture).Length - 2 < 0 ? 0 : Math.Abs(Wert1 % 1).ToString(CultureInfo.InvariantCulture).Length - 2;

			// 12.345 thus counts 3, and 123.4 also counts 3, so those two compare as equally
			// precise.
			var gesamtlaenge1 = vorkommastellenEinstellig >= nachkommastellen ? vorkommastellenEinstellig : nachkommastellen;

			var vorkommastellenEinstellig2 = Math.Abs(Math.Truncate(Wert2)).ToString(CultureInfo.InvariantCulture) == "0" ? 0 : Math.Abs(Math.Truncate(Wert2)).ToString(CultureInfo.InvariantCulture).Length;
			var nachkommastellen2 = Math.Abs(Wert2 % 1).ToString(CultureInfo.InvariantCulture).Length - 2 < 0 ? 0 : Math.Abs(Wert2 % 1).ToString(CultureInfo.InvariantCulture).Length - 2;
			var gesamtlaenge2 = vorkommastellenEinstellig2 >= nachkommastellen2 ? vorkommastellenEinstellig2 : nachkommastellen2;

			return gesamtlaenge1 >= gesamtlaenge2;
		}

		/// <summary>
		/// Gibt den NKS eines floats zurück.
		/// </summary>
		/// <param name="Value">Der Float</param>
		/// <returns>NKS</returns>
		public static double Frac(double Value)
		{
			// Keeps the sign of Value: -1.25 gives -0.25.
			return Value - System.Math.Truncate(Value);
		}

		/// <summary>
		/// Gibt den NKS eines decimals zurück.
		/// </summary>
		/// <param name="Value">Der Decimal</param>
		/// <returns>NKS</returns>
		public static decimal Frac(decimal Value)
		{
			return Value - System.Math.Truncate(Value);
		}

		/// <summary>
		/// Zieht den NKS aus einem float und gibt die Ganzzahl zurück.
		/// Funktion arbeitet auch mit negativen Werten.
		/// </summary>
		/// <param name="Value">float mit NKS</param>
		/// <param name="Nachkomma">NKS von Value</param>
		/// <returns>wert = Value - NKS</returns>
		public static double Split(double Value, out double Nachkomma)
		{
			// Truncates toward zero, so -3.75 gives -3 with Nachkomma -0.75.
			double wert = System.Math.Truncate(Value);
			Nachkomma = Value - wert;
			return wert;
		}

		/// <summary>
		/// Zieht den NKS aus einem decimal und gibt die Ganzzahl zurück.
		/// Funktion arbeitet auch mit negativen Werten.
		/// </summary>
		/// <param name="Value">decimal mit NKS</param>
		/// <param name="Nachkomma">NKS von Value</param>
		/// <returns>wert = Value - NKS</returns>
		public static decimal Split(decimal Value, out decimal Nachkomma)
		{
			// Both parts add up exactly to Value: -3.75 gives -3 and -0.75.
			decimal wert = System.Math.Truncate(Value);
			Nachkomma = Value - wert;
			return wert;
		}

    /// <summary>
    /// Default is 0, so an uninitialized RoundMode means Default.
    /// </summary>
    public enum RoundMode
    {
      Default = 0,
      AtLeastOneCent = 1,
    }
  }
