using System.Threading;

namespace Shopware_6.Base
{
	/// <summary>
	/// Die drei Angaben einer Shop-Verbindung: Host, API-Wurzel und das Abbruch-Token. Die als Master angelegte Triade gilt für alle Anfragen.
	/// </summary>
	public class Triade
	{
		private static readonly object locker = new object();

		public static Triade Master { get; private set; }

		/// <summary>
		/// Shop-Wurzel, z.B. "http://127.0.0.1:8000/".
		/// </summary>
		public string HostUri { get; }

		/// <summary>
		/// API-Wurzel, z.B. "http://127.0.0.1:8000/api/".
		/// </summary>
		public string HostApiUri { get; }

		public CancellationTokenSource Cts { get; }

		public Triade(string HostUri, string HostApiUri, CancellationTokenSource Cts, bool AlsMaster)
		{
			this.HostUri = HostUri;
			this.HostApiUri = HostApiUri;
			this.Cts = Cts;

			if (AlsMaster)
				lock (locker)
					Master = this;
		}
	}
}
