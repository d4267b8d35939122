/*
 * Declares a 1D/2D code scanner with data and status events, an Online flag, int-returning Init,
 * Customize and EnableCode methods, and Close. NewCommand yields a command object whose Send
 * overloads return an int and whose SendAsync overloads return nothing.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface ICodeScanner_1D_2D
	{
		event RxDataEvent RxDataEventHandler;
		event RxEvent RxEventHandler;
		bool Online { get; }

		void Close();		
		int Customize();
		int EnableCode(string Symbol, bool Enabled);		
		int Init();
		ICodeScanner_1D_2D_Cmd NewCommand();
		void OnRxDataEvent(string S);
	}

	public interface ICodeScanner_1D_2D_Cmd
	{
		int Status { get; }

		void Init();
		int Send(string Cmd, string Daten);
		int Send(string Cmd, string Daten, char Storage);
		void SendAsync(string Cmd, string Daten);
		void SendAsync(string Cmd, string Daten, char Storage);		
	} 
}
