namespace Daten.Basis.IPC.Security
{
    /// <summary>
    /// Kommunikation aller Ext.Cryptor-Typen
    /// </summary>
    public interface ICryptorExt
    {
        /// <summary>
        /// CounterPart, der für Verschlüsselungsprozesse benötigt wird
        /// </summary>
        Cryptor Counterpart { get; }
        /// <summary>
        /// Entschlüsselt den Inhalt für eine Textdatei
        /// </summary>
        /// <param name="Path">Path zur krypto. verwürfelten Datei</param>
        void DecryptFile(string Path);
        /// <summary>
        /// Empfang einer verschlüsselten Nachricht
        /// </summary>
        /// <param name="EncryptedMessage">Verschlüsselte Nachricht</param>
        /// <param name="IV">IV für AES</param>
        /// <returns>Entschlüsselte Nachricht</returns>
        string ReceiveMsg(byte[] EncryptedMessage, byte[] IV);
        /// <summary>
        /// Sendet eine Nachricht an den CounterPart
        /// </summary>
        /// <param name="Message">Geheime Nachricht</param>
        void SendMsgNow(string Message);
    }
}
