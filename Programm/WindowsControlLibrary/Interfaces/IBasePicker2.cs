namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Kennzeichnet die Auswahlfelder der zweiten Bauart (BasePicker2: Nummer, Code und Bezeichnung mit Suchknopf).
	/// Über diese Schnittstelle ruft der Baum nichts auf; die Auswahl selbst steht in <see cref="IBasePicker"/>.
	/// </summary>
	public interface IBasePicker2
	{
	}
}
