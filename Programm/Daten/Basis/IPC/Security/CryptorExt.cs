using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Security.Cryptography;

namespace Daten.Basis.IPC.Security
{
    /// <summary>
    /// Erweiterung von Cryptor für krypto. Task, wie:<br></br>
    /// Verschlüsselter Inhalt einer Textdatei<br></br>
    /// Übertragungstest verschlüsselter Nachrichten.<br></br>
    /// </summary>
    public class CryptorExt : Cryptor, ICryptorExt
    {
        /// <summary>
        /// A null path sends the base constructor to the branch that generates a new P-521 key
        /// pair.
        /// </summary>
        private const string keyPath = null;
        /// <summary>
        /// Standardkontruktor erzeugt einen PublicKey
        /// </summary>
        /// <param name="FullInit">!false => public key</param>
        public CryptorExt(string Name, bool FullInit = true) : base(Name, keyPath, FullInit) { /* nothing to do*/ }
        /// <summary>
        /// Standardkontruktor erzeugt einen PublicKey
        /// </summary>
        /// <param name="FullInit">!false => public key</param>
        /// <param name="Name">Name des Points</param>
        /// <param name="KeyPath">Keyfile für eine Ebene</param>
        public CryptorExt(string Name, string KeyPath, bool FullInit = true) : base(Name, KeyPath, FullInit) { /* nothing to do */}
        /// <summary>
        /// Standardkontruktor erzeugt einen PublicKey
        /// </summary>
        /// <param name="FullInit">!false => public key</param>
        /// <param name="Name">Name des Points</param>
        /// <param name="KeyArray">ID für eine Ebene</param>
        public CryptorExt(string Name, byte[] KeyArray , bool FullInit = true) : base(Name, KeyArray, FullInit) { /* nothing to do */ }
        /// <summary>
        /// ToString überladen
        /// </summary>
        /// <returns>Name (UID)</returns>
        public new string ToString()
        {
            return string.Format("{0} ({1})", Name, UID);
        }
        # region Security
        private void SendMsg(byte[] Key, string SecretMessage, out byte[] EncryptedMessage, out byte[] IV)
        {
            SendData(Key, Encoding.UTF8.GetBytes(SecretMessage), out EncryptedMessage, out IV);
        }
        /// <summary>
        /// Erweiterte Statische Creation
        /// </summary>
        /// <param name="Name">Name des Points</param>
        /// <param name="KeyPath">Keyfile für eine Ebene</param>
        /// <param name="CustomGuid">Optionale Custom-Guid</param>
        /// <param name="FullInit">!false => public key</param>
        /// <returns></returns>
        public static CryptorExt Create(string Name, string KeyPath, Guid? CustomGuid = null, bool FullInit = true) 
        {
            // The init setter overrides the constructor's Guid; without CustomGuid the Guid is
            // Guid.Empty, even for a full instance.
            return new CryptorExt(Name, KeyPath, FullInit) { Guid = CustomGuid ?? Guid.Empty };
        }
        /// <summary>
        /// Erweiterte Statische Creation für statische Schlüsseldateien.
        /// </summary>
        /// <param name="Name">Name des Points</param>
        /// <param name="KeyArray">ID für eine Ebene</param>
        /// <param name="CustomGuid">Optionale Custom-Guid</param>
        /// <param name="FullInit">!false => public key</param>
        /// <returns></returns>
        public static CryptorExt Create(string Name, byte[] KeyArray, Guid? CustomGuid, bool FullInit = true)
        {
            return new CryptorExt(Name, KeyArray, FullInit) { Guid = CustomGuid ?? Guid.Empty };
        }
        /// <summary>
        /// Entschlüsselt den Inhalt für eine Textdatei
        /// </summary>
        /// <param name="Path">Path zur krypto. verwürfelten Datei</param>
        /// <exception cref="Exception">Fehler im Code</exception>
        public void DecryptFile(string Path)
        {
            try
            {
                if (File.Exists(Path))
                {
                    using FileStream fs = File.OpenRead(Path);
                    using BinaryReader br = new(fs);
                    // The file layout is ciphertext followed by a trailing 16-byte IV, unlike the
                    // embedded layout of MixDataIV.
                    byte[] EncryptArray = br.ReadBytes((int)fs.Length - ivLength);
                    byte[] IV = br.ReadBytes(ivLength);

                    string DecryptString = ReceiveMsg(EncryptArray, IV);
                    Trace.WriteLine(Name + " received: " + DecryptString);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(DebugTrace, e.Message);
                throw e;
            }
        }
        /// <summary>
        /// Empfang einer verschlüsselten Nachricht
        /// </summary>
        /// <param name="EncryptedMessage">Verschlüsselte Nachricht</param>
        /// <param name="IV">IV für AES</param>
        /// <returns>Entschlüsselte Nachricht</returns>
        public string ReceiveMsg(byte[] EncryptedMessage, byte[] IV)
        {
            return Encoding.UTF8.GetString(ReceiveData(EncryptedMessage, IV));
        }
        /// <summary>
        /// Sendet eine Nachricht an den CounterPart
        /// </summary>
        /// <param name="Message">Geheime Nachricht</param>
        public void SendMsgNow(string Message)
        {
            if (Counterpart is not null)
            {
                SendMsg(sharedKey, Message, out byte[] Encrypt, out byte[] IV);
                // The result is empty when the counterpart is not a CryptorExt; decryption runs
                // in-process as a round-trip check.
                string DecryptString = ((Counterpart as CryptorExt)?.ReceiveMsg(Encrypt, IV)) ?? "";
                Trace.WriteLine(Name + " received: " + DecryptString);
            }
        }

        # endregion
    }
}
