/*
 * A settable static Instanz holds one subclass, which answers EcoDMSEingestellt.
 */
using Daten.Basis.Dms.ecoDMS;
using WindowsControlLibrary.Globalization;

namespace Daten.Basis.Dms
{
	public abstract class VerweisManager
	{
		public static VerweisManager Instanz { get; set; }
		public abstract bool EcoDMSEingestellt { get; }
	}
}
