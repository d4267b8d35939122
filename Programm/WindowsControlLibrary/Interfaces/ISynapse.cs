namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Methoden zur Ausführung aller im Programm enthaltenen Synapsen.
	/// </summary>
	public interface ISynapse
	{
		/// <summary>
		/// Runs on a record and returns success.
		/// </summary>
		bool Execute(object Record);		
	}
}
