using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Security.Cryptography;

namespace Daten.Basis.IPC.Security
{
    /// <summary>
    /// Für die Anwendung dieser Klasse ist folgender Ablauf notwendig:<br></br>
    /// -Erstellung 2er korrespondierender Objekte mit new <seealso cref="Cryptor(string, string, bool)"/><br></br>
    /// -On-Site-Erledigung noch dem Prizip => using (Cryptor obj){obj.Couple(counterpart);}<br></br>
    /// -"Invokation" des Client-Prozesses<br></br>
    /// -"Export" des OwnPublicKey<br></br>
    /// -"Inkorporation" des CounterPartPublicKey über XPK1<br></br>
    /// -Wiederholung der On-Site-Erledigung für CounterPart<br></br>
    /// -"Invokation" des Server-Prozesses<br></br>
    /// -"Export" des OwnPublicKey<br></br>
    /// -"Inkorporation" des CounterPartPublicKey über XPK2<br></br>
    /// Bei fehlerhaftem Ablauf dieses Prozesses sind die Cryptographic tasks deaktiviert.
    /// </summary>
    public class Cryptor
    {
        /// <summary>
        /// ECDH-Schlüsselmaterial bis zur Kopplung
        /// </summary>
        private EcdhP521 cng;
        /// <summary>
        /// Zähler
        /// </summary>
        private static int sid;
        /// <summary>
        /// PublicKey
        /// </summary>
        protected readonly byte[] publicKey = Protocol_Base.baZero;
        /// <summary>
        /// Länge des IV
        /// </summary>
        protected const int ivLength = 16;
        /// <summary>
        /// Debug-Modus aktivieren
        /// </summary>
        public bool DebugTrace = true;
        /// <summary>
        /// Maßgeblich für Ende-zu-Ende-Verschlüsselung
        /// </summary>
        protected bool FullInit;
        /// <summary>
        /// Geteilter Schlüssel
        /// </summary>
        protected byte[] sharedKey = Protocol_Base.baZero;
        /// <summary>
        /// Zweiter Name
        /// </summary>
        public string Name2nd = "";

        /// <summary>
        /// Standardkontruktor, der einen PublicKey erstellt
        /// </summary>
        /// <param name="FullInit">!false => public key</param>
        /// <param name="Name">Name des Points</param>
        /// <param name="KeyArray">ID für eine Ebene</param>
        public Cryptor(string Name, byte[] KeyArray, bool FullInit = true) 
        {
            // Interlocked keeps UID unique across threads; the first instance gets 1.
            UID = Interlocked.Increment(ref sid);
            // A blank name is replaced by "JohnDoe" so Name is never empty; the trace line below
            // still logs the raw argument.
            this.Name = string.IsNullOrWhiteSpace(Name) ? "JohnDoe" : Name.Trim();
            Trace.WriteLine($"Cryptor:{Name}");                

            this.FullInit = FullInit;
            if (FullInit)
            {
                Guid = Guid.NewGuid();                
                // KeyArray must be a CNG ECC private blob; this instance derives the shared key
                // itself.
                cng = EcdhP521.Import(KeyArray);
                publicKey = cng.PublicBlob;               
            }
            else
            {
                Guid = Guid.Empty;
                // Without full init the instance holds only a public key and no ECDH object, so it
                // cannot call Couple itself; it gets its key through the counterpart.
                publicKey = KeyArray;
            }
        }
        /// <summary>
        /// Standardkontruktor, der einen PublicKey erstellt
        /// </summary>
        /// <param name="FullInit">!false => public key</param>
        /// <param name="Name">Name des Points</param>
        /// <param name="Path">Path zum Keyfile</param>
        public Cryptor(string Name , string Path, bool FullInit = true)
        {
            UID = Interlocked.Increment(ref sid);
            this.Name = string.IsNullOrWhiteSpace(Name) ? "JohnDoe" : Name.Trim();           
            Trace.WriteLine($"Cryptor:{Name}");

            this.FullInit = FullInit;
            if (FullInit)
            {
                Guid = Guid.NewGuid();
                // With no readable key file a fresh P-521 key pair is generated, so the public key
                // differs on every run.
                if (Path is not null && !string.IsNullOrWhiteSpace(Path) && File.Exists(Path))
                {
                    using FileStream fs = File.OpenRead(Path);
                    using BinaryReader br = new(fs); 
                    // The whole file is read as one ECC private blob; a file of 2 GB or more would
                    // overflow the int cast.
                    cng = EcdhP521.Import(br.ReadBytes((int)fs.Length));
                }
                else
                {
                    cng = new EcdhP521();
                }
                publicKey = cng.PublicBlob;
            }
            else
            {
                Guid = Guid.Empty;
                // A missing file leaves publicKey at Protocol_Base.baZero.
                if (Path is not null && File.Exists(Path))
                {
                    using FileStream fs = File.OpenRead(Path);
                    using BinaryReader br = new(fs);
                    publicKey = br.ReadBytes((int)fs.Length);
                }               
            }
        }

        /// <summary>
        /// Guid der Couterpart-Instanz
        /// </summary>
        public Guid CoupledGuid { get; private set; }
        /// <summary>
        /// Guid der gekoppelten Instanz
        /// </summary>
        public Guid Guid { get; init; }
        /// <summary>
        /// Siehe die Summary für diese Klasse
        /// </summary>
        public bool IsCoupled { get; private set; }
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// Public key
        /// </summary>
        public byte[] PublicKey => publicKey;
        /// <summary>
        /// CounterPart, der für Verschlüsselungsprozesse benötigt wird
        /// </summary>
        public Cryptor Counterpart { get; private set; }
        /// <summary>
        /// Laufende Nummer der Instanz
        /// </summary>
        public int UID { get; }

        /// <summary>
        /// Imaginäre Kopplung - zur Erzeugung eines geteilten Schlüssels, basierend auf den Public Keys
        /// </summary>
        /// <param name="CounterPart">Gegeninstanz</param>
        public void Couple(Cryptor CounterPart)
        {
            // The ECDH object is disposed after the first coupling, so a second Couple on the same
            // instance ends here.
            if (cng is null || CounterPart is null)
            {
                throw new ArgumentNullException();
            }

            if (CounterPart.IsCoupled && CounterPart.CoupledGuid != Guid)
            {
                throw new Exception($"Die Kopplung nur für ungekoppelte Objekte erlaubt.");
            }

            // A counterpart already bound to another Guid is refused; Guid.Empty counts as
            // unbound.
            if (CounterPart.CoupledGuid != Guid.Empty && CounterPart.CoupledGuid != Guid)
            {
                throw new Exception($"Die Kopplung nur für ungekoppelte Objekte erlaubt.");
            }

            Counterpart = CounterPart ?? throw new ArgumentNullException();
            // The counterpart's public key must be an ECC public blob of the same curve as this
            // instance's key.
            sharedKey = cng.DeriveKeyMaterial(Counterpart.publicKey);
            // Private key material is released as soon as the shared key exists; from here on the
            // instance can only encrypt and decrypt.
            cng.Dispose();
            cng = null;
            IsCoupled = true;
            CoupledGuid = Counterpart.Guid;
            // The counterpart is coupled from here so one call sets up both sides: a full
            // counterpart derives its own key, a public-key-only one receives this key.
            if (!CounterPart.IsCoupled)
            {
                if (CounterPart.FullInit)
                {
                    // This recursive call ends because this instance is already coupled and its
                    // CoupledGuid now matches the counterpart's Guid.
                    CounterPart.Couple(this);
                }
                else
                {
                    CounterPart.SetSharedKey(sharedKey);
                    CounterPart.CoupledGuid = CoupledGuid;
                    CounterPart.IsCoupled = true;
                }
            }

        }
        /// <summary>
        /// Empfang eine Nachricht, im Mix mit IV
        /// </summary>
        /// <param name="EncryptedData">Nachricht</param>
        /// <returns>Unverschlüsselte Nachricht</returns>
        public byte[] ReceiveDataIV(byte[] EncryptedData)
        {
            // Reverses MixDataIV: the IV is taken out of the frame before decryption.
            return ReceiveData(SplitDataIV(EncryptedData, out byte[] IV), IV);
        }
        /// <summary>
        /// Sendet Nachricht, im Mix mit IV
        /// </summary>
        /// <param name="Data">Zu verschlüsselnde Nachricht</param>
        /// <returns>Verschlüsselte Nachricht</returns>
        public byte[] SendDataIV(byte[] Data)
        {
            try
            {
                // Until coupling, no encryption happens and an empty array is returned instead of
                // ciphertext.
                if (Counterpart is not null)
                {
                    SendData(sharedKey, Data, out byte[] EncryptedData, out byte[] IV);
                    return MixDataIV(EncryptedData, IV);
                }
                return Protocol_Base.baZero;
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(DebugTrace, e.Message);
                throw e;
            }
        }
        /// <summary>
        /// Initiert SharedKey - nur für Hybride-Nutzung der exportierbaren Schlüssel_Materials
        /// </summary>
        /// <param name="Key">Geteilter Schlüssel</param>
        public void SetSharedKey(byte[] Key)
        {
            // The array is stored, not copied, so both coupled instances can share the same
            // buffer.
            sharedKey = Key;
        }
        /// <summary>
        /// Empfang einer verschlüsselten Nachricht, als Übergabe der verschlüsselten Daten incl. IV
        /// </summary>
        /// <param name="EncryptedData">Verschlüsselte Daten</param>
        /// <param name="IV">IV für AES</param>
        /// <returns>Unverschlüsselte Nachricht</returns>
        protected byte[] ReceiveData(byte[] EncryptedData, byte[] IV)
        {
            try
            {
                using AesCryptoServiceProvider cryptor = new()
                {
                    Key = sharedKey,
                    IV = IV,
                };
                using ICryptoTransform decryptor = cryptor.CreateDecryptor();
                using MemoryStream ms = new();
                using CryptoStream cs = new(ms, decryptor, CryptoStreamMode.Write);
                cs.Write(EncryptedData, 0, EncryptedData.Length);
                // Close flushes the final padded block; reading ms before this would lose it.
                cs.Close();

                cryptor.Clear();

                return ms.ToArray();
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(DebugTrace, e.Message);
                throw e;
            }
        }
        /// <summary>
        /// Sendevorgang für eine geheime Nachricht, Initialisierung einer Nachricht: der verschlüsselte Text als Byte[] und der IV
        /// </summary>
        /// <param name="Key">Schlüssel</param>
        /// <param name="SecretData">Nachricht</param>
        /// <param name="EncryptedData">Verschlüsselungsdaten</param>
        /// <param name="IV">verw. IV</param>
        protected void SendData(byte[] Key, byte[] SecretData, out byte[] EncryptedData, out byte[] IV)
        {
            try
            {
                using AesCryptoServiceProvider cryptor = new()
                {
                    Key = Key,
                };
                // The provider's random IV is used and returned, so every message gets a new IV.
                IV = cryptor.IV;

                using ICryptoTransform encryptor = cryptor.CreateEncryptor();
                using MemoryStream ms = new();
                using CryptoStream cs = new(ms, encryptor, CryptoStreamMode.Write);
                cs.Write(SecretData, 0, SecretData.Length);
                // Closing first writes the final padding block, so EncryptedData holds the full
                // ciphertext.
                cs.Close();
                EncryptedData = ms.ToArray();
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(DebugTrace, e.Message);
                throw e;
            }
        }

        # region IV Safe
        /// <summary>
        /// Kodiert die Daten mit dem zugehörigen Nachrichtenkennzeichner IV<br></br>
        /// Länge: 16 Byte
        /// </summary>
        /// <param name="Data">Geheime Nachricht</param>
        /// <param name="IV">InitializationVector für die Verschlüsselung</param>
        /// <returns>Nachricht mit gemischtem IV</returns>
        private byte[] MixDataIV(byte[] Data, byte[] IV)
        {
            // The IV is reversed in place; SplitDataIV reverses it again, so the order in the
            // frame is the wire order.
            Array.Reverse(IV);

            using MemoryStream ms = new(Data.Length + ivLength);
            int datalen = Data.Length;
            // Only data of 32 bytes or more gets the IV embedded, so the insertion point never
            // passes the end; shorter data puts the IV in front.
            if (datalen > 31)
            {
                // Bits 3 to 7 of the first ciphertext byte choose where the IV goes: coln + 1
                // bytes of data come first, so the IV starts 1 to 32 bytes in. With a first byte
                // of 0x2A the IV follows 6 bytes.
                int vLev = Data[0] >> 3;
                int coln = vLev & 0x1f;                            // "^ ^ ^ ^ ^ 1 1 1" vorgegebene mod 32
                ms.Write(Data, 0, ++coln);
                ms.Write(IV, 0, ivLength);                         // IV innerhalb
                datalen -= coln;
                if (datalen > 0)
                {
                    ms.Write(Data, coln, datalen);
                }
            }
            else
            {                                                       // kurzer Text
                ms.Write(IV, 0, IV.Length);
                ms.Write(Data, 0, Data.Length);
            }
            return ms.ToArray();
        }
        /// <summary>
        /// Entfernt den hinzugefügten InitialisierungsVektor
        /// </summary>
        /// <param name="DataMix">Inhalt der Nachricht</param>
        /// <param name="IV">Bezugs-Initalization_Vector</param>
        /// <returns></returns>
        private byte[] SplitDataIV(byte[] DataMix, out byte[] IV)
        {
            // The receiver sees only the frame, so it applies the sender's 31-byte threshold to
            // the frame length minus the IV.
            int metaLen = (DataMix.Length - ivLength);           // entscheide über die Datenlänge nach Entfernung des IV
            if (metaLen > 31)
            {
                using MemoryStream ms = new(metaLen);
                using BinaryReader br = new(new MemoryStream(DataMix));
                using BinaryWriter bw = new(ms);
                // The first byte is a ciphertext byte in both layouts, so the receiver finds the
                // same insertion point the sender used.
                int vLev = DataMix[0] >> 3;
                int coln = vLev & 0x1f;                            // "^ ^ ^ ^ ^ 1 1 1" vorgegebene mod 32
                bw.Write(br.ReadBytes(++coln));
                IV = br.ReadBytes(ivLength);                       // IV innerhalb
                int datalen = metaLen - coln; 
                if (datalen > 0)
                {
                    bw.Write(br.ReadBytes(datalen));
                }
                Array.Reverse(IV);
                return ms.ToArray();
            }
            else
            {
                IV = new byte[0];
                // A frame shorter than the IV yields an empty IV and empty data; the AES call
                // later then fails.
                if (DataMix.Length >= ivLength)
                {                                                   // kurzer Text
                    using BinaryReader br = new(new MemoryStream(DataMix));
                    IV = br.ReadBytes(ivLength);
                    Array.Reverse(IV);                              // Byte-Reihenfolge umkehren
                    return br.ReadBytes(metaLen);
                }
                return new byte[0];
            }
        }
        # endregion
    }
}
