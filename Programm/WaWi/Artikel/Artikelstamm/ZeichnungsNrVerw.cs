/*
 * Defines the three ZeichnungsNrVerw modes Keine (0), Verkauf (1) and LagerPlusVerkauf (2) as
 * EnumWrapper instances with translated labels; the private constructor keeps instance creation
 * inside the class, and GetByID and GetValues pass this type to the EnumWrapper lookups and cast
 * the result.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Artikelstamm
{
	public class  ZeichnungsNrVerw : EnumWrapper
	{		
		ZeichnungsNrVerw(int id, string bez) : base(id,bez){}
		
		public static readonly ZeichnungsNrVerw Keine = new
		ZeichnungsNrVerw(0,Sprachtools.Translate("Keine"));
		
		public static readonly ZeichnungsNrVerw Verkauf = new
		ZeichnungsNrVerw(1,Sprachtools.Translate("Verkauf"));
		
		public static readonly ZeichnungsNrVerw LagerPlusVerkauf = new
		ZeichnungsNrVerw(2,Sprachtools.Translate("Lager+Verkauf"));
		
		
		public static ZeichnungsNrVerw GetByID(int val)
        {   	
         	return (ZeichnungsNrVerw)EnumWrapper.GetByID(typeof(ZeichnungsNrVerw),val);
        }
		public static ZeichnungsNrVerw[] GetValues()
        {   	
         	return (ZeichnungsNrVerw[])EnumWrapper.GetValues(typeof(ZeichnungsNrVerw));
        }

        }
}
