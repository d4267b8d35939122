using System;

namespace WindowsControlLibrary.Base
{
	/// <summary>
	/// Stellt die Werte für eine Schließ-Benachrichtigung bereit.
	/// </summary>
	public class CloseNotificationEventArgs : EventArgs
	{
		/// <summary>
		/// Both values are fixed at construction. Argument is not checked and may be null.
		/// </summary>
		public readonly Guid Guid;
		public readonly object Argument;

		/// <summary>
		/// Initialisiert eine neue Instanz von <c>CloseNotificationEventArgs</c>.
		/// </summary>
		public CloseNotificationEventArgs(Guid GUID, object Argument)
		{
			this.Guid = GUID;
			this.Argument = Argument;
		}

	}
}
