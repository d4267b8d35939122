/*
 * Builds a WertEinheit from a result row out of two columns: a decimal value and the ID of its
 * unit. The unit is loaded through EinheitenTabelle.LadeEinheitDurchID. For the named overloads
 * the unit column is the value column's name plus "WE", so Name "Gewicht" reads "Gewicht" and
 * "GewichtWE".
 */
using DatabaseLibrary;
using System;

namespace WindowsControlLibrary.Misc
{
    public class WE
    {
        public static WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit GetWertEinheit(IDataReaderEx IDR, String Name)
        {
            // Only the unit column is tested for DB null, and null is returned then; the value
            // column is read with GetDecimal in every other case.
            if (IDR.IsDBNull(Name + "WE")) return (null);
            return (new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(IDR.GetDecimal(Name), WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.LadeEinheitDurchID(IDR.GetInt32(Name + "WE"))));
        }
        public static WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit GetWertEinheit(DataRecordEx Drx, String Name)
        {
            if (Drx.IsDBNull(Name + "WE")) return (null);
            return (new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(Drx.GetDecimal(Name), WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.LadeEinheitDurchID(Drx.GetInt32(Name + "WE"))));
        }

        /// <summary>Ein DataReaderEx ist beides (DataRecordEx und IDataReaderEx): eindeutig über den Datensatz.</summary>
        public static WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit GetWertEinheit(DataReaderEx Reader, String Name) => GetWertEinheit((DataRecordEx)Reader, Name);

        /// <summary>
        /// Same result as the named overloads, but both columns are given by position, so no "WE"
        /// suffix is added.
        /// </summary>
        public static WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit GetWertEinheit(DataRecordEx Drx, int IdValue, int IdWE)
        {
            if (Drx.IsDBNull(IdWE)) return (null);
            return (new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(Drx.GetDecimal(IdValue), WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.LadeEinheitDurchID(Drx.GetInt32(IdWE))));
        }
    }
}
