using System;

namespace Daten.Basis.IPC {
	/// <summary>
	/// Die Pipe ist unterbrochen.
	/// </summary>
	public class BrokenPipeException : Exception, IPipeBaseException {
		/// <summary>
		/// Die Pipe ist unterbrochen.
		/// </summary>
		public BrokenPipeException()
			: base() { }

		/// <summary>
		/// Die Pipe ist unterbrochen.
		/// </summary>
		/// <param name="message"></param>
		public BrokenPipeException(string message)
			: base(message) { }

		/// <summary>
		/// Die Pipe ist unterbrochen.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
		public BrokenPipeException(string message, Exception innerException)
			: base(message, innerException) { }

		/// <summary>
		/// Reports the broken-pipe status through IPipeBaseException, so handlers can read Typus
		/// instead of testing the concrete exception type.
		/// </summary>
		public KVP Typus => NamedPipe_KVP.Status.BrokenPipe;
	}
}
