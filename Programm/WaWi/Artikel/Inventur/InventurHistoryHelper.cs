using DatabaseLibrary;

namespace WaWi.Artikel.Inventur
{
    //----------------------------------------------
    // 	Klasse: InventurHistoryHelper
    //----------------------------------------------
    public class InventurHistoryHelper
	{
		//-------------------------
		private InventurHistoryHelper()
		{
		}
	}
}
