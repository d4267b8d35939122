using System.Windows.Forms;

namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Methoden zum Anlegen von dynamischen Masken.
	/// </summary>
	public interface IDynamischesFeld
	{		
		/// <summary>
		/// Overloads take no type, a type name, or a tab control to place fields in.
		/// </summary>
		void InitializeDynamicField();
		void InitializeDynamicField(string Typ);
		void InitializeDynamicField(TabControl TabControl);
		void setAktuellesObjekt(object Aktobj);
		/// <summary>
		/// Check before initializing again.
		/// </summary>
		bool isInitialized { get; }
	}
}
