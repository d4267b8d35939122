/*
 * Abstract manager exposing one settable static instance; only subclasses can construct it.
 */
namespace Daten.Rewe.Fibu
{
	public abstract class VerweisManager
	{
		public static VerweisManager Instanz { get; set; }

		protected VerweisManager()
		{
        }
	}
}
