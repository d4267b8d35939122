#region Imports

using System;
using System.Text.RegularExpressions;

using Daten;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;

#endregion

namespace WindowsControlLibrary.Misc
{
  /// <summary>
  /// Stellt Methoden zur Prüfung von Steuer- und Ausweisnummern zur Verfügung
  /// </summary>
  public class Steuerfunktionen
  {
    #region Methoden

    /// <summary>
    /// Prüft die Ausländerkarte
    /// </summary>
    /// <param name="Art">Die Art der Umsatzsteuer-ID.</param>
    /// <param name="LandID">Die ID des Landes.</param>
    /// <param name="Ausländerkarte">Die Ausländerkarte.</param>
    /// <returns>Richtig wenn die Ausländerkarte korrekt ist.</returns>
    public static bool AusländerkartePrüfen(WindowsControlLibrary.Belege.UmsatzsteuerIDArt Art, int LandID, string Ausländerkarte)
    {
      // The check only applies to this identifier type, country ID 480 and non-empty input. Any
      // other type or country, or an empty value, counts as valid, so callers can run it for every
      // partner without filtering first.
      if (Art.ID != Belege.UmsatzsteuerIDArt.AusländerKarte.ID || LandID != 480 || string.IsNullOrEmpty(Ausländerkarte))
        return true;

      // Die Ausländerkarte besitzt 9, 11, 12 oder 15 Zeichen. Pattern: ***.***-*, *.***.***-*, **.***.***-*, *.***.***.***-*
      if (Ausländerkarte.Length != 9 && Ausländerkarte.Length != 11 && Ausländerkarte.Length != 12 && Ausländerkarte.Length != 15)
      {
        // A wrong length warns the user and returns false before any pattern is built. This also
        // means the regex below only ever sees one of the four lengths.
        VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Ausländerkarte besitzt die falsche Länge."), Sprachtools.S_Hinweis, MessageBoxButtons.OK);
        return false;
      }

      // Format starts as null, but the length check above allows only 9, 11, 12 or 15 characters.
      // Each of those lengths has a branch below, so Format is always set before IsMatch runs.
      Regex Format = null;
      // Each pattern is chosen by the total length including dots and the dash. For example, 12
      // characters means 2+1+3+1+3+1+1, which is the form **.***.***-*. Because the length is
      // fixed and the pattern is anchored, the outer "+" group can only match once.
      if (Ausländerkarte.Length == 9)
        Format = new Regex(@"^([0-9]{3,3}[.]{1,1}[0-9]{3,3}[-]{1,1}[0-9]{1,1})+$");     // ***.***-*
      else if (Ausländerkarte.Length == 11)
        Format = new Regex(@"^([0-9]{1,1}[.]{1,1}[0-9]{3,3}[.]{1,1}[0-9]{3,3}[-]{1,1}[0-9]{1,1})+$");         // *.***.***-*
      else if (Ausländerkarte.Length == 12)
        Format = new Regex(@"^([0-9]{2,2}[.]{1,1}[0-9]{3,3}[.]{1,1}[0-9]{3,3}[-]{1,1}[0-9]{1,1})+$");          // **.***.***-*
      else if (Ausländerkarte.Length == 15)
        Format = new Regex(@"^([0-9]{1,1}[.]{1,1}[0-9]{3,3}[.]{1,1}[0-9]{3,3}[.]{1,1}[0-9]{3,3}[-]{1,1}[0-9]{1,1})+$");          // *.***.***.***-*

      // The pattern checks only digits and separators. This document type has no check digit, so a
      // match is enough to accept the value.
      if (!Format.IsMatch(Ausländerkarte))
      {
        // The message lists all four accepted layouts, so the user sees every valid form, not just
        // the one for the length they typed.
        VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Ausländerkarte besitzt das falsche Format:") + "\n***.***-*\n*.***.***-*\n**.***.***-*\n*.***.***.***-*", Sprachtools.S_Hinweis, MessageBoxButtons.OK);
        return false;
      }

      // Reaching this point means the length and layout are both correct.
      return true;
    }

    /// <summary>
    /// Prüft die NIT.
    /// </summary>
    /// <param name="Art">Die Art der Umsatzsteuer-ID.</param>
    /// <param name="LandID">Die ID des Landes.</param>
    /// <param name="Nit">Die NIT.</param>
    /// <returns>Richtig wenn die NIT korrekt ist.</returns>
    public static bool NitPrüfen(WindowsControlLibrary.Belege.UmsatzsteuerIDArt Art, int LandID, string Nit)
    {
      // Unlike the foreign resident card check, this one does not look at LandID. It runs for any
      // country whenever the type is NIT and the value is not empty. An empty value counts as
      // valid.
      if (Art.ID != Belege.UmsatzsteuerIDArt.NIT.ID || string.IsNullOrEmpty(Nit))
        return true;

      // Die Nummer besitzt 13 Zeichen. Beispiel: 931.123.621-5
      if (Nit.Length != 13)
      {
        // 13 characters is the full written form: nine digits, two dots, one dash and one check
        // digit.
        VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die NIT besitzt die falsche Länge."), Sprachtools.S_Hinweis, MessageBoxButtons.OK);
        return false;
      }

      // The regex runs after the length check, so the user gets the more specific length message
      // first. Together the two checks guarantee exactly ten digits at fixed positions.
      Regex Format = new Regex(@"^([0-9]{3,3}[.]{1,1}[0-9]{3,3}[.]{1,1}[0-9]{3,3}[-]{1,1}[0-9]{1,1})+$");     // ***.***.***-*
      if (!Format.IsMatch(Nit))
      {
        VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die NIT besitzt das falsche Format (***.***.***-*)."), Sprachtools.S_Hinweis, MessageBoxButtons.OK);
        return false;
      }

      //Prüfung der Prüfziffer
      Nit = Nit.Replace(".", "").Replace("-", "");
      // After the dots and dash are removed, exactly ten digits remain, matching this array's
      // size. Positions 0 to 8 are the body and position 9 is the check digit. The earlier format
      // check makes sure byte.Parse only ever gets a single digit 0 to 9.
      byte[] NitZahl = new byte[10];
      // The largest possible sum is 9 times the sum of all weights (189), which is 1701. That fits
      // easily in an int.
      int summ;
      for (int i = 0; i < Nit.Length; i++)
        NitZahl[i] = byte.Parse(Nit[i].ToString());

      // Each of the nine body digits is multiplied by its own fixed weight, from 41 down to 3,
      // from left to right. For the body 9,3,1,1,2,3,6,2,1 the products are 369, 111, 29, 23, 38,
      // 51, 78, 14 and 3, which add up to 716.
      summ = 41 * NitZahl[0] + 37 * NitZahl[1] + 29 * NitZahl[2] + 23 * NitZahl[3] + 19 * NitZahl[4] + 17 * NitZahl[5] +
        13 * NitZahl[6] + 7 * NitZahl[7] + 3 * NitZahl[8];
      // The remainder is between 0 and 10. In the example, 716 mod 11 = 1.
      summ %= 11;

      // Remainders 0 and 1 are used as the check digit directly. Remainders 2 to 10 become 11
      // minus the remainder, which gives 9 down to 1. So the expected check digit is always a
      // single digit. In the example, 1 stays 1, so the tenth digit must be 1.
      if (summ >= 2)
        summ = 11 - summ;

      // This compares the computed value with the tenth digit entered. A mismatch means the layout
      // was right but the number itself does not add up.
      if (summ != NitZahl[9])
      {
        // This is the third and last warning. At most one of the three messages (length, format,
        // check digit) is shown per call, because each one returns straight away.
        VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Prüfziffer der NIT ist falsch."), Sprachtools.S_Hinweis, MessageBoxButtons.OK);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Prüft, ob die Umsatzsteuer-ID der Schreibweise des Landes entspricht.
    /// </summary>
    /// <param name="Art">Art als UmsatzsteuerIDArt</param>
    /// <param name="Land">3-stelliges Länderkürzel als String</param>
    /// <param name="Nummer">komplette Nummer inkl. Länderkürzel als String</param>
    /// <param name="AnzahlBuchstaben">Anzahl Buchstaben als int</param>
    /// <param name="AnzahlZifferMin">min. Anzahl Ziffern als int</param>
    /// <param name="AnzahlZifferMax">max. Anzahl Ziffern als int</param>
    /// <param name="Landprüfkürzel">Länderkürzel für Prüfung als string</param>
    /// <returns>Gibt true zurück, wenn es sich um eine gültige UStID handelt, sonst false</returns>
    public static bool PrüfeUStId(WindowsControlLibrary.Belege.UmsatzsteuerIDArt Art, string Land, string Nummer, ref int AnzahlBuchstaben, 
      ref int AnzahlZifferMin, ref int AnzahlZifferMax, ref string Landprüfkürzel)
    {
      // Only the VAT identifier type is checked, and an empty number counts as valid. In both
      // cases the ref parameters are left unchanged.
      if (Art.ID != Belege.UmsatzsteuerIDArt.UmsatzsteuerID.ID || string.IsNullOrEmpty(Nummer))
        return true;

      // Land is converted to upper case without a null check, so a null country throws here. Any
      // letter case is accepted.
      Land = Land.ToUpperInvariant();
      // Nummer is trimmed and converted to upper case so that lower-case input matches the
      // upper-case prefixes and letters in the patterns. Spaces inside the number are not removed,
      // so they make the match fail.
      Nummer = Nummer.Trim().ToUpper();

      // Each case sets the prefix length, the minimum digit count and the check prefix for the
      // caller, and then checks the layout. A country without a case skips all checks, returns
      // true, and leaves every ref value as the caller passed it.
      switch (Land)
      {
        // The prefix here is three letters, "ATU", so AnzahlBuchstaben is 3, not 2.
        case "AUT":
          {
            // These ref values are written before the layout check. The caller receives them even
            // when the method returns false.
            AnzahlBuchstaben = 3;
            AnzahlZifferMin = 8;
            Landprüfkürzel = "ATU";

            // The method stops at the first layout mismatch. A passing country breaks out to the
            // shared return true.
            if (PrüfeATUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        // PrüfeBEUStId uses the literal "BE" and ignores Landprüfkürzel. Changing the prefix here
        // would not change what is accepted.
        case "BEL":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 10;
            Landprüfkürzel = "BE";

            if (PrüfeBEUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        case "BGR":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 9;
            Landprüfkürzel = "BG";

            if (PrüfeBGUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        // Both country codes share the Swiss prefix "CHE" and its layout. A "CHE" number is
        // therefore the only form accepted for either country.
        case "CHE":
        case "LIE":
          {
            // This is another three-letter prefix. The optional "MWST" suffix does not count
            // toward the nine digits.
            AnzahlBuchstaben = 3;
            AnzahlZifferMin = 9;
            Landprüfkürzel = "CHE";

            if (PrüfeCHUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        case "CYP":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 8;
            Landprüfkürzel = "CY";

            if (PrüfeCYUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        case "CZE":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 8;
            Landprüfkürzel = "CZ";

            if (PrüfeCZUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        // This is the only case that sets AnzahlZifferMax. In every other case the caller's
        // original maximum is left unchanged.
        case "DEU":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 9;
            Landprüfkürzel = "DE";
            AnzahlZifferMax = 9;

            if (PrüfeDEUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        case "DNK":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 8;
            Landprüfkürzel = "DK";

            if (PrüfeDKUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        // The check accepts both the three-letter code and "EL" as input. Either way the number
        // must start with "EL", not "GR".
        case "EL":
        case "GRC":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 9;
            Landprüfkürzel = "EL";

            if (PrüfeELUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        case "EST":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 9;
            Landprüfkürzel = "EE";

            if (PrüfeEEUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        // The prefix is followed by nine characters. The first and last may be a letter or a
        // digit, and the seven in between must be digits.
        case "ESP":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 7;
            Landprüfkürzel = "ES";

            if (PrüfeESUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        case "FIN":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 8;
            Landprüfkürzel = "FI";

            if (PrüfeFIUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        // The minimum digit count given here is 2, but the layout check itself requires eleven
        // characters after "FR".
        case "FRA":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 2;
            Landprüfkürzel = "FR";

            if (PrüfeFRUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        // The check requires exactly eleven digits, the same as the minimum given to the caller.
        case "HRV":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 11;
            Landprüfkürzel = "HR";

            if (PrüfeHRUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        case "HUN":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 8;
            Landprüfkürzel = "HU";

            if (PrüfeHUUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        // Seven digits are followed by one or two letters, so the total length after "IE" is 8 or
        // 9.
        case "IRL":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 7;
            Landprüfkürzel = "IE";

            if (PrüfeIEUStId(Nummer, Landprüfkürzel) == false)
              return false;
            break;
          }
        // Five or six digits are accepted. The minimum given to the caller is the lower bound of
        // that range.
        case "ISL":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 5;
            Landprüfkürzel = "IS";

            if (PrüfeISUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        case "ITA":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 11;
            Landprüfkürzel = "IT";

            if (PrüfeITUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        // Either nine or twelve digits are accepted, with nothing in between. The minimum given to
        // the caller is 9.
        case "LTU":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 9;
            Landprüfkürzel = "LT";

            if (PrüfeLTUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        case "LUX":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 8;
            Landprüfkürzel = "LU";

            if (PrüfeLUUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        case "LVA":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 11;
            Landprüfkürzel = "LV";

            if (PrüfeLVUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        case "MLT":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 8;
            Landprüfkürzel = "MT";

            if (PrüfeMTUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        // The ten digits and the "B" separator must appear exactly as the pattern requires: nine
        // digits, the letter B, then two digits.
        case "NLD":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 9;
            Landprüfkürzel = "NL";

            if (PrüfeNLUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        // The layout requires the literal suffix "MVA" after the nine digits.
        case "NOR":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 9;
            Landprüfkürzel = "NO";

            if (PrüfeNOUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        case "POL":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 10;
            Landprüfkürzel = "PL";

            if (PrüfePLUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        case "PRT":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 9;
            Landprüfkürzel = "PT";

            if (PrüfePTUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        // Between 2 and 10 digits are accepted. The minimum given to the caller is the lower end
        // of that range.
        case "ROU":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 2;
            Landprüfkürzel = "RO";

            if (PrüfeROUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        // The number must be ten digits followed by the fixed ending "01". That makes twelve
        // digits in total, although the caller is given a minimum of 10.
        case "SWE":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 10;
            Landprüfkürzel = "SE";

            if (PrüfeSEUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        case "SVN":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 8;
            Landprüfkürzel = "SI";

            if (PrüfeSIUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
        case "SVK":
          {
            AnzahlBuchstaben = 2;
            AnzahlZifferMin = 10;
            Landprüfkürzel = "SK";

            if (PrüfeSKUStId(Nummer, Landprüfkürzel) == false)
              return false;

            break;
          }
      }
      // This point is reached for countries that passed and for countries with no case. The caller
      // cannot tell these two results apart from the return value.
      return true;
    }

    /// <summary>
    /// Prüft die Schreibweise einer österreichischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeATUStId(string Nummer, string Landprüfkürzel)
    {
      // ATU99999999
      if (!Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{8}$"))
        return false;

      // An "ATU" prefix followed by exactly eight digits passes. The pattern is anchored at both
      // ends, so extra characters fail.
      return true;
    }

    /// <summary>
    /// Prüft die Schreibweise einer belgischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeBEUStId(string Nummer, string Landprüfkürzel)
    {
      // BE9999999999
      if (!Regex.IsMatch(Nummer, @"^BE\d{10}$"))
        return false;

      // Exactly ten digits must follow the literal "BE".
      return true;
    }

    /// <summary>
    /// Prüft die Schreibweise einer bulgarischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeBGUStId(string Nummer, string Landprüfkürzel)
    {
      // BG9999999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{9,10}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer schweizerischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeCHUStId(string Nummer, string Landprüfkürzel)
    {
      // CHE999999999MWST
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{9}(MWST)?$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer zyprischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeCYUStId(string Nummer, string Landprüfkürzel)
    {
      // CY99999999X
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{8}[A-Z]$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer tschechischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeCZUStId(string Nummer, string Landprüfkürzel)
    {
      // CZ99999999 bis CZ9999999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{8,10}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer deutschen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeDEUStId(string Nummer, string Landprüfkürzel)
    {
      // DE999999999
      if (!Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{9}$"))
        return false;

      // Exactly nine digits must follow the prefix. This matches both the minimum and the maximum
      // set for this country.
      return true;
    }

    /// <summary>
    /// Prüft die Schreibweise einer dänischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeDKUStId(string Nummer, string Landprüfkürzel)
    {
      // DK99999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{8}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer griechischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeELUStId(string Nummer, string Landprüfkürzel)
    {
      // EL999999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{9}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer estnischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeEEUStId(string Nummer, string Landprüfkürzel)
    {
      // EE999999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{9}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer spanischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeESUStId(string Nummer, string Landprüfkürzel)
    {
      // ESX9999999X
      if (!Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"[A-Z0-9]" + @"\d{7}[A-Z0-9]$"))
        return false;

      // The last character may be a letter or a digit, so "ES" followed by nine digits also
      // passes.
      return true;
    }

    /// <summary>
    /// Prüft die Schreibweise einer finnischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeFIUStId(string Nummer, string Landprüfkürzel)
    {
      // FI99999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{8}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer französischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeFRUStId(string Nummer, string Landprüfkürzel)
    {
      // FR99999999999
      if (!Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"[A-Z0-9]{2}" + @"\d{9}$"))
        return false;

      // The two groups together require eleven characters after "FR". Letters are accepted in the
      // first two positions only.
      return true;
    }

    /// <summary>
    /// Prüft die Schreibweise einer griechischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeGRUStId(string Nummer, string Landprüfkürzel)
    {
      // GR999999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{9}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer kroatischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeHRUStId(string Nummer, string Landprüfkürzel)
    {
      // HR99999999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{11}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer ungarischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeHUUStId(string Nummer, string Landprüfkürzel)
    {
      // HU99999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{8}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer irischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeIEUStId(string Nummer, string Landprüfkürzel)
    {
      // IE9999999X bzw. IE9999999XX
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{7}[A-Z]{1,2}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer isländischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeISUStId(string Nummer, string Landprüfkürzel)
    {
      // IS99999 bis IS999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{5,6}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer italienischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeITUStId(string Nummer, string Landprüfkürzel)
    {
      // IT99999999999
      if (!Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{11}$"))
        return false;

      // Exactly eleven digits must follow the prefix.
      return true;
    }

    /// <summary>
    /// Prüft die Schreibweise einer liechtensteinischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeLIUStId(string Nummer, string Landprüfkürzel)
    {
      // Länderkürzel gefolgt von 5 Ziffern
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{5}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer litauischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeLTUStId(string Nummer, string Landprüfkürzel)
    {
      // LT999999999 bzw. LT999999999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"(\d{9}|\d{12})$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer luxemburgischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeLUUStId(string Nummer, string Landprüfkürzel)
    {
      // LU99999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{8}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer lettischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeLVUStId(string Nummer, string Landprüfkürzel)
    {
      // LV99999999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{11}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer maltesischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeMTUStId(string Nummer, string Landprüfkürzel)
    {
      // MT99999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{8}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer niederländischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeNLUStId(string Nummer, string Landprüfkürzel)
    {
      // NL999999999B99
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{9}B\d{2}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer norwegischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeNOUStId(string Nummer, string Landprüfkürzel)
    {
      // NO999999999MVA
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{9}MVA$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer polnischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfePLUStId(string Nummer, string Landprüfkürzel)
    {
      // PL9999999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{10}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer portugiesischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfePTUStId(string Nummer, string Landprüfkürzel)
    {
      // PT999999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{9}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer rumänischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeROUStId(string Nummer, string Landprüfkürzel)
    {
      // RO99 bis RO9999999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{2,10}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer schwedischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeSEUStId(string Nummer, string Landprüfkürzel)
    {
      // SE999999999901
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{10}01$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer slowenischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeSIUStId(string Nummer, string Landprüfkürzel)
    {
      // SI99999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{8}$");
    }

    /// <summary>
    /// Prüft die Schreibweise einer slowakischen UStId.
    /// </summary>
    /// <param name="Nummer">Kennzeichen</param>
    /// <param name="Landprüfkürzel">Länderkürzel des Landes</param>
    /// <returns>Gibt true zurück, wenn die Nummer der Schreibweise entspricht, sonst false</returns>
    private static bool PrüfeSKUStId(string Nummer, string Landprüfkürzel)
    {
      // SK9999999999
      return Regex.IsMatch(Nummer, @"^" + Landprüfkürzel + @"\d{10}$");
    }
    #endregion
  }
}
