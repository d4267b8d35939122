using System;

namespace Daten.Basis.IPC {
	/// <summary>
	/// Der Pipe antwortet nicht.
	/// </summary>
	public class PipeDoesNotRespondException : Exception, IPipeBaseException {
		/// <summary>
		/// Der Pipe antwortet nicht.
		/// </summary>
		public PipeDoesNotRespondException()
			: base() { }

		/// <summary>
		/// Der Pipe antwortet nicht.
		/// </summary>
		/// <param name="message"></param>
		public PipeDoesNotRespondException(string message)
			: base(message) { }

		/// <summary>
		/// Der Pipe antwortet nicht.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
		public PipeDoesNotRespondException(string message, Exception innerException)
			: base(message, innerException) { }

		/// <summary>
		/// Reports the no-response status through IPipeBaseException, so handlers can read Typus
		/// instead of testing the concrete exception type.
		/// </summary>
		public KVP Typus => NamedPipe_KVP.Status.PipeDoesNotRespond;
	}
}
