namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Ereignis eines eingehenden Anrufs (ITelephonie.EingehenderAnruf).
	/// </summary>
	public delegate void IncomingCallEventHandler(object sender, IncomingCallEventArgs e);
}
