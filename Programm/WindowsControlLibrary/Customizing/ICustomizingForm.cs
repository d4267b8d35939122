/*
 * Declares what a customizable form exposes: its customizing base, current row, synapse setup and
 * search-panel reload. IDynamicField loads masks by ID, saves, and follows record changes.
 */
using DatabaseLibrary;

namespace WindowsControlLibrary.Customizing
{
	public interface ICustomizingForm
	{
		Base Customizing
		{
			get;
		}

		IDatenbankZeile DatabaseRow
		{
			get;
		}
		bool InitializeSynapse(string MethodenInfo);
		bool InitializeSynapse(string MethodenInfo, object aktuellesObjekt);

		void ReloadSearchPanel();
	}

  public interface IDynamicField
  {
    void MaskenLaden(int ID);
    bool SpeichereDatensatz();
    void DatensatzGeändert(object Datensatz);
  }
}
