/*
 * Converts a Garantie period stored in days into a value with a unit (Wochen, Monate, Jahre) and
 * back, using fixed lengths of 7, 30 and 365 days.
 */
using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Artikelstamm
{
    public class GarantieZeit
    {
        public int Value;
        public GarantieZeitEinheit Einheit;
    }

    public class GarantieZeitEinheit : EnumWrapper
    {
        public static readonly GarantieZeitEinheit Wochen = new
            GarantieZeitEinheit(1, Sprachtools.Translate("Wochen"));

        public static readonly GarantieZeitEinheit Monate = new
    GarantieZeitEinheit(2, Sprachtools.Translate("Monate"));

        public static readonly GarantieZeitEinheit Jahre = new
    GarantieZeitEinheit(3, Sprachtools.Translate("Jahre"));

        GarantieZeitEinheit(int id, string bez) :
            base(id, bez)
        {

        }

        public static GarantieZeit GetGarantieZeit(int tage)
        {
            GarantieZeit gz = new GarantieZeit();
            // Picks the largest unit that divides the days exactly: 730 gives 2 Jahre, 90 gives 3
            // Monate and 0 gives 0 Jahre; otherwise weeks are used with truncating integer
            // division, so 10 days become 1 week and 3 days are lost.
            if (tage % 365 == 0)
            {
                gz.Value = tage / 365;
                gz.Einheit = Jahre;
            }
            else
            {
                if (tage % 30 == 0)
                {
                    gz.Value = tage / 30;
                    gz.Einheit = Monate;
                }
                else
                {
                    gz.Value = tage / 7;
                    gz.Einheit = Wochen;
                }
            }
            return gz;
        }

        public static int GetGarantieTage(int wert, GarantieZeitEinheit einheit)
        {
            if (einheit == Wochen)
                return wert * 7;
            if (einheit == Monate)
                return wert * 30;
            if (einheit == Jahre)
                return wert * 365;
            // Any unit other than the three instances throws ArgumentException; e.g. 2 Monate give
            // 60 days.
            throw new ArgumentException();
        }

        public static GarantieZeitEinheit GetByID(int val)
        {
            return (GarantieZeitEinheit)EnumWrapper.GetByID(typeof(GarantieZeitEinheit), val);
        }
        public static GarantieZeitEinheit[] GetValues()
        {
            return (GarantieZeitEinheit[])EnumWrapper.GetValues(typeof(GarantieZeitEinheit));
        }
    }
}
