/*
 * Relays mail operations over a named pipe to a separate MAPI proxy process. Create first tries to
 * connect within 5 seconds. On a timeout it starts the proxy executable, passing the current
 * culture as the -L argument, and retries for 60 seconds; it returns null if that also times out.
 * Every mail call is forwarded to the pipe client, and Status.OK is the only status that gives
 * true. The Process field is static, so Terminate acts on the proxy started by the most recent
 * launching Create.
 */
using Daten.Basis.IPC;
using MapiSupport.Mapi;
using Tools;
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Daten;
using WindowsControlLibrary.Mandanten;
using KVP_MAPI_IPC_CLIENT = MAPI_NamedPipe.MapiNpClient;

namespace WindowsControlLibrary.SmtpMail
{
    /// <summary>
    /// Cover class that wraps the named-pipe MAPI client.
    /// </summary>
    public class SimpleMAPI_NP_Client : I_MAPI
    {



        private readonly KVP_MAPI_IPC_CLIENT mailClient;
        private readonly NamedPipeClientStream pipeClient;
        private static Process proc;

        /// <summary>
        /// Constructor. The proxyapp process must have been started already.
        /// </summary>
        private SimpleMAPI_NP_Client( int Timeout = 5 )
        {
            // Connect to the pipe.
            try
            {
                // Timeout is given in seconds and multiplied by 1000 for Connect. A
                // TimeoutException from Connect is what makes Create launch the proxy.
                pipeClient = new NamedPipeClientStream(MAPIBase.NamedpipeProxy);
                pipeClient.Connect(Timeout  * 1000);
            }
            catch (Exception  )
            {
                throw;
            }


            // Connect to the component.  
            try
            {
                mailClient = new KVP_MAPI_IPC_CLIENT(pipeClient);
                // The handshake runs only after the pipe is connected; exceptions from either step
                // are rethrown unchanged.
                mailClient.Handshake();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Logs off an active session and closes the pipe; errors are swallowed so they do not
        /// escape the finalizer.
        /// </summary>
        ~SimpleMAPI_NP_Client()
        {
            try
            {
                if (mailClient?.IsLoggedOn == true)
                {
                    mailClient.Logoff();
                }
            }
            catch
            {
            }

            try
            {
                pipeClient?.Close();
            }
            catch 
            {
            }
        }

        public void Disconnect()
        {
            try
            {
                System.Diagnostics.Trace.WriteLine("SimpleMAPI_NP_Client::Disconnect START");
                pipeClient?.Close();
                System.Diagnostics.Trace.WriteLine("SimpleMAPI_NP_Client::Disconnect OK");
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("SimpleMAPI_NP_Client::Disconnect FAIL");
            }
        }

        /// <summary>
        /// Only a TimeoutException starts the proxy; other exceptions from the constructor
        /// propagate to the caller.
        /// </summary>
        public static SimpleMAPI_NP_Client Create()
        {
            try
            {
                // 5 sek. sollten ausreichen wenn der Client-Prozess bereits läuft
                return new SimpleMAPI_NP_Client(5);
            }
            catch (TimeoutException)
            {
                // starte Prozess nur für eine Anweisung
                proc = Process.Start(new ProcessStartInfo( @".\MapiNpProxyServer_x64.exe")
                    {
                        Arguments = "-L" + Thread.CurrentThread.CurrentCulture.Name,
                        WorkingDirectory = Application.StartupPath,
                        WindowStyle = ProcessWindowStyle.Normal,
                    }
                );

                try
                {
                    // 60 sekunden sollte ausreichen, benötigte Outlook-Profile zu laden
                    return new SimpleMAPI_NP_Client(60);
                }
                catch (TimeoutException)
                {
                    // Verbindung könnte nicht hergestellt werden
                    return null;
                }
            }
        }

        public static void Terminate()
        {
            // Acts only while the started process is still running. If CloseMainWindow throws, the
            // process is killed with a wait of up to one second, and Close then releases the
            // Process object.
            if (proc?.HasExited == false)
            {
                try
                {
                    proc.CloseMainWindow();
                }
                catch
                {
                    // töten
                    proc.Kill();
                    proc.WaitForExit(1000);
                }

                try
                {
                    proc.Close();
                }
                catch
                {
                }
            }
        }


		public bool Logon(string UserProfile, string Password, IntPtr hwnd)
		{
			// The window handle is not passed on; only profile and password go through the pipe.
			if (Daten.Basis.IPC.NamedPipe_KVP.Status.OK != mailClient.Logon(UserProfile, Password))
				return false;
			else
				return true;
		}

		public bool Logoff()
		{
			if (Daten.Basis.IPC.NamedPipe_KVP.Status.OK != mailClient.Logoff())
				return false;
			else
				return true;
		}

		public bool AddRecip(string name, string addr, MAPIBase.RcpType type)
		{
			if (Daten.Basis.IPC.NamedPipe_KVP.Status.OK != mailClient.AddRecipient(name, addr, type))
				return false;
			else
				return true;
		}

		public void Attach(string filepath)
		{
			mailClient.AttachFile(filepath);
		}

		public bool Send(string Subject, string Body, int Priority)
		{
		    if ( mailClient.SendMessage( Subject, Body, Priority ) != NamedPipe_KVP.Status.OK )
				 return false;

		    return true;
		}

        public bool SendDocuments(string Files)
        {
		    return ( mailClient.SendDocuments(Files) == NamedPipe_KVP.Status.OK );
        }

        public string Error()
		{
			return mailClient.ErrorCode.Value;
		}

		public void Reset()
		{
		    // Ends the proxy session and ignores whether the logoff succeeded.
		    Logoff();
		}
    }
}
