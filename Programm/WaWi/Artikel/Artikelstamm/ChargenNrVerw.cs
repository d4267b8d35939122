/*
 * Defines the three ChargenNrVerw modes Keine (0), Verkauf (1) and LagerPlusVerkauf (2) as
 * EnumWrapper instances with translated labels; the private constructor keeps instance creation
 * inside the class, and GetByID and GetValues pass this type to the EnumWrapper lookups and cast
 * the result.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Artikelstamm
{
	public class ChargenNrVerw : EnumWrapper
	{		
		ChargenNrVerw(int id, string bez) : base(id,bez){}
		
		public static readonly ChargenNrVerw Keine = new
		ChargenNrVerw(0,Sprachtools.Translate("Keine"));
		
		public static readonly ChargenNrVerw Verkauf = new
		ChargenNrVerw(1,Sprachtools.Translate("Verkauf"));
		
		public static readonly ChargenNrVerw LagerPlusVerkauf = new
		ChargenNrVerw(2,Sprachtools.Translate("Lager+Verkauf"));
		
		
		public static ChargenNrVerw GetByID(int val)
        {   	
         	return (ChargenNrVerw)EnumWrapper.GetByID(typeof(ChargenNrVerw),val);
        }
		public static ChargenNrVerw[] GetValues()
        {   	
         	return (ChargenNrVerw[])EnumWrapper.GetValues(typeof(ChargenNrVerw));
        }

        }
}
