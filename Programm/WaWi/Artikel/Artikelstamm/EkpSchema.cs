/*
 * Lists the seven EKP schemes with ids 0 to 6 as EnumWrapper instances with translated labels,
 * resolves ids and the full list through the EnumWrapper lookups, and exposes MaxID, which is
 * derived from the number of registered values and kept in a static field after the first read.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Artikelstamm
{
	public class EkpSchema: EnumWrapper
	{

        /// <summary>
        /// -1 marks the value as not yet computed; MaxID replaces it on first access and never
        /// recomputes afterwards.
        /// </summary>
        private static int maxID = -1;

		EkpSchema(int id, string bez): base(id, bez) {}


        public static readonly EkpSchema ImmerLetzter = new
        EkpSchema(0, Sprachtools.Translate("EKP letzte Bestellung"));

		public static readonly EkpSchema EkpNeu = new
        EkpSchema(1, Sprachtools.Translate("EKP Neu nach Abverkauf"));

		public static readonly EkpSchema ImmerDurchschnitt = new
        EkpSchema(2, Sprachtools.Translate("EKP Ø Lagerwerte"));

		public static readonly EkpSchema EkpManuell = new
		EkpSchema(3,Sprachtools.Translate("EKP manuell"));

        public static readonly EkpSchema ImmerEkpHauptlieferant = new
        EkpSchema(4, Sprachtools.Translate("EKP Hauptlieferant"));

        public static readonly EkpSchema ImmerDurchschnittAllerEKP = new
        EkpSchema(5, Sprachtools.Translate("EKP Ø aller EKP "));

        public static readonly EkpSchema ImmerHerstellungskosten = new
        EkpSchema(6, Sprachtools.Translate("Kalk. Herstellungskosten"));

        public static int MaxID
        {
            get
            {
                if (maxID==-1)
                {
                    // Count minus one equals the highest id only because the ids run from 0
                    // without gaps: seven values give 6, the id of ImmerHerstellungskosten; an id
                    // that skips a number would no longer match.
                    maxID = (GetValues().Length)-1;
                }
                return maxID;
            }
        }

        public static EkpSchema GetByID(int val)
        {   	
         	return (EkpSchema)EnumWrapper.GetByID(typeof(EkpSchema),val);
        }


        public static EkpSchema[] GetValues()
        {
            return (EkpSchema[])EnumWrapper.GetValues(typeof(EkpSchema));
        }
    }
}
