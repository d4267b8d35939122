namespace Shopware_6.Data.Filter
{
	/// <summary>
	/// Wert einer Gleichheitsbedingung eines <see cref="WilderFilter"/>.
	/// </summary>
	public class WfParameter_Equals
	{
		public object Wert;
	}
}
