/*
 * Sendeverwaltung subclass that adds nothing beyond passing its Sendung to the base constructor.
 */
using DatabaseLibrary;

namespace WaWi.Pakete
{
	public class MyDPDBusiness : Sendeverwaltung
	{
		public MyDPDBusiness(Sendung S) : base(S)
		{
		}
	}
}
