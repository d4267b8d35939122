namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Die Ablaufmatrix einer Kalkulation (Arbeitsgänge als Knoten, Abhängigkeiten als Kanten).
	/// IKalkulation.KalkulierenOptional reicht sie nur durch; der Kalkulator der PPS wandelt sie in seine KalkulationMatrix um.
	/// </summary>
	public interface IKalkulationMatrix
	{
	}
}
