using System;
using System.IO;
using Daten.Basis.IPC.Security;

namespace Daten.Basis.IPC
{
    /// <summary>
    /// Blöcke mit Längenpräfix (Int32) über einen Strom; ist CryptoR gesetzt, wird jeder Block mit dem
    /// gemeinsamen AES-Schlüssel ver- und entschlüsselt.
    /// </summary>
    public class NamedPipeStreamBinary
    {
        private readonly Stream stream;
        public Cryptor CryptoR { get; set; }

        public NamedPipeStreamBinary(Stream stream) { this.stream = stream; }

        public void Write(byte[] Data)
        {
            byte[] block = CryptoR != null ? CryptoR.SendDataIV(Data) : Data;
            byte[] len = BitConverter.GetBytes(block.Length);
            stream.Write(len, 0, 4);
            stream.Write(block, 0, block.Length);
            stream.Flush();
        }

        /// <summary>Liest einen Block; ein geschlossener Strom wirft BrokenPipeException.</summary>
        public byte[] Read()
        {
            int len = BitConverter.ToInt32(Lies(4), 0);
            if (len < 0 || len > 64 * 1024 * 1024) throw new InvalidDataException("Blocklänge " + len);
            byte[] block = Lies(len);
            return CryptoR != null ? CryptoR.ReceiveDataIV(block) : block;
        }

        private byte[] Lies(int n)
        {
            var buf = new byte[n];
            int pos = 0;
            while (pos < n)
            {
                int r = stream.Read(buf, pos, n - pos);
                if (r <= 0) throw new BrokenPipeException("Die Gegenstelle hat die Pipe geschlossen.");
                pos += r;
            }
            return buf;
        }
    }
}
