/*
 * Asks a named-pipe information server on a given host for a two-character reply and returns it.
 * On a logon failure it fetches credentials, either from a static encrypted cache or once from a
 * database table, registers them for the server through ZeitClient.NetUse4NamedPipeServer, and
 * calls itself again. The ref CallCount is shared through these recursive calls so the stored
 * credentials are tried only on the first attempt. The pipe stream is created fresh on each call
 * and always closed and cleared at the end.
 */
using DatabaseLibrary;
using Daten.Basis.IPC;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using CallaTia.Basis;

namespace Daten.Basis.ZeitClient
{
    public class NpInfoClient
    {
        private NamedPipeClientStream _npCltStrm = null;
        /// <summary>
        /// Static, so the database is read for credentials at most once per process; all instances
        /// share this flag and secCredits.
        /// </summary>
        private static bool secUserPass = true;
        /// <summary>
        /// Static cache of the encrypted credentials. It is replaced with freshly re-encrypted
        /// database credentials when these are read.
        /// </summary>
        private static string secCredits = @"<encrypted-credentials>".Replace('@', ':').Replace('%', '=');
        private readonly string pipeName = "RalvenorNp_Info";

        public string StatusMessage { get; internal set; } = "";

        /// <summary>
        /// A null or blank name keeps the default pipe name; any other name is trimmed first.
        /// </summary>
        public NpInfoClient(string pipeName)
        {
            if(string.IsNullOrWhiteSpace(pipeName) == false)
            {
                this.pipeName = pipeName.Trim();
            }
        }

        /// <summary>
        /// Status starts as Error and becomes OK only after the read. A read that takes longer than
        /// 5000 ms still yields OK with the text "??".
        /// </summary>
        public string GetFreeSlot(string PipeServer, out KVP Status, ref int CallCount)
        {
            string ret = "";
            string servName = PipeServer is null ? "." : PipeServer;
            Status = NamedPipe_KVP.Status.Error;
            try
            {
                // The pipe is opened for reading only, and Impersonation lets the server act with
                // the caller's identity. A null server name becomes ".", the local machine.
                _npCltStrm ??= new NamedPipeClientStream(servName, this.pipeName, PipeDirection.In, PipeOptions.Asynchronous, TokenImpersonationLevel.Impersonation);
                _npCltStrm.Connect(500);
                // The read asks for exactly two characters; the return value is the reply text, or
                // "??" when the wait times out.
                using (var sr = new StreamReader(_npCltStrm))
                {
                    char[] ca = new char[2];
                    using (var t = sr.ReadBlockAsync(ca, 0, ca.Length))
                    {
                        ret = t.Wait(5000) ? new string(ca) : "??";
                    }
                    Status = NamedPipe_KVP.Status.OK;
                }
                return ret;
            }
            catch (IOException ioExc)
            {
                NamedPipeSupport.Catch_Method(System.Reflection.MethodBase.GetCurrentMethod().Name, ioExc, $"CallCount={CallCount}");
                StatusMessage = "?<" + ioExc.GetType().Name + " / " + ioExc.Message + ">?";
                Trace.WriteLine($"Ralvenor::GetFreeSlot <Exc> {(uint)ioExc.HResult:x8}");

                if (ioExc.HResult == -2147023570)
                {   // 1326: The user name or password is incorrect.
                    // Up to two retries are made, stopping early once a recursive call sets Status
                    // to something other than WrongCredentials.
                    int cnt = 0;
                    Status = NamedPipe_KVP.Status.WrongCredentials;
                    while (cnt < 2 && Status == NamedPipe_KVP.Status.WrongCredentials)
                    {
                        cnt++;
                        CallCount++;
                        string pwd = "";
                        // Credentials are used only while CallCount is below 2. Because the
                        // recursive calls increment the shared counter, later attempts pass an
                        // empty password.
                        if (CallCount < 2)
                        {
                            if (secUserPass)
                            {
                                // Takes the first row of the table. If both custom fields exist,
                                // the decrypted user and password are joined with a space and
                                // re-encrypted into secCredits.
                                ZephirDataTable Pei = new(DbConnection.Current, "SELECT * FROM personaleinrichtung");
                                Pei.First();
                                if (Pei.RowCount > 0)
                                {
                                    string User = Pei.HasField("cstm_RalvenorUser") ? Pei.GetString("cstm_RalvenorUser") : null;
                                    string Pass = Pei.HasField("cstm_RalvenorPass") ? Pei.GetString("cstm_RalvenorPass") : null;
                                    if (User is not null && Pass is not null)
                                    {
                                        pwd = PublicCryptoClass.DecryptStringBase64(User, null) + " " + PublicCryptoClass.DecryptStringBase64(Pass, null);
                                        secCredits = PublicCryptoClass.EncryptStringBase64(pwd, null);
                                    }
                                }
                                secUserPass = false;
                            }

                            pwd = PublicCryptoClass.DecryptStringBase64(secCredits, null);
                        }
                        // Only when the credentials were registered is the request repeated;
                        // exceptions from that repeat are swallowed, and the loop continues.
                        if (ZeitClient.NetUse4NamedPipeServer(servName, pwd))
                        {
                            Trace.WriteLine("Ralvenor::GetFreeSlot sending credentials");
                            StatusMessage = "";
                            try
                            {
                                string info = GetFreeSlot(servName, out Status, ref CallCount);
                                if (Status == NamedPipe_KVP.Status.OK)
                                {
                                    return info;
                                }
                            }
                            catch (Exception exc)
                            {
                                _ = exc.Message;
                            }
                        }
                    }
                }
                else if (ioExc.HResult == -2147024843)
                {
                    // This HResult maps to ServerNotFound; any other IOException code leaves
                    // Status at WrongCredentials or Error.
                    Status = NamedPipe_KVP.Status.ServerNotFound;
                }
            }
            catch (Exception exc)
            {
                NamedPipeSupport.Catch_Method(System.Reflection.MethodBase.GetCurrentMethod().Name, exc);
                // Only this HResult sets ServerNotFound; any other exception leaves Status at
                // Error and records its type and message in StatusMessage.
                if ((uint)exc.HResult == 0x80131505)
                {
                    Status = NamedPipe_KVP.Status.ServerNotFound;
                }

                StatusMessage = "?<" + exc.GetType().Name + " / " + exc.Message + ">?";
                Trace.WriteLine($"[NpClt] 2 ERROR: {exc.Message}");
                Trace.WriteLine($"[NpClt] {exc.GetType().Name}");
            }
            finally
            {
                // Clearing the field makes the next call, including a recursive retry, create a
                // new pipe stream.
                _npCltStrm?.Close();
                _npCltStrm = null;
            }
            return ret;
        }
    }
}
