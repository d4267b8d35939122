using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace CallaTia.Basis
{
    /// <summary>
    /// Verschlüsselung der Passwörter, die das Programm in der Datenbank und in den Einstellungen
    /// ablegt (SMTP, Dienste, Profile, Rechte-Blobs). AES-256 (oder TripleDES) aus dem Framework;
    /// der Schlüssel steht in der Einstellung HKCU\SOFTWARE\Valnefen\ZEPHIR\CryptoKey (Base64,
    /// 32 Byte) und wird beim ersten Gebrauch zufällig erzeugt. Alle Arbeitsplätze eines Mandanten
    /// brauchen denselben Schlüssel.
    /// </summary>
    public static class PublicCryptoClass
    {
        public const string RK_CRYPTOKEY = "CryptoKey";
        private const string RK_BASE = @"SOFTWARE\Valnefen\ZEPHIR";
        private static byte[] schlüssel;

        public enum CryptMode
        {
            AES,
            TripleDES,
        }

        /// <summary>Der Schlüssel aus der Einstellung (beim ersten Gebrauch angelegt).</summary>
        private static byte[] Schlüssel
        {
            get
            {
                if (schlüssel == null)
                {
                    using (var k = Registry.CurrentUser.CreateSubKey(RK_BASE))
                    {
                        var wert = k.GetValue(RK_CRYPTOKEY) as string;
                        if (string.IsNullOrEmpty(wert))
                        {
                            var neu = new byte[32];
                            using (var rng = RandomNumberGenerator.Create())
                                rng.GetBytes(neu);
                            wert = Convert.ToBase64String(neu);
                            k.SetValue(RK_CRYPTOKEY, wert);
                        }
                        schlüssel = Convert.FromBase64String(wert);
                    }
                }
                return schlüssel;
            }
        }

        /// <summary>Der Schlüssel, mit Zusatz (z. B. einem Kennwort) daraus abgeleitet.</summary>
        private static byte[] LadeSchlüssel(string Zusatz, int Länge)
        {
            using (var sha = SHA256.Create())
            {
                var roh = Schlüssel;
                if (!string.IsNullOrEmpty(Zusatz))
                {
                    var z = Encoding.UTF8.GetBytes(Zusatz);
                    var b = new byte[roh.Length + z.Length];
                    Buffer.BlockCopy(roh, 0, b, 0, roh.Length);
                    Buffer.BlockCopy(z, 0, b, roh.Length, z.Length);
                    roh = sha.ComputeHash(b);
                }
                var erg = new byte[Länge];
                Buffer.BlockCopy(roh, 0, erg, 0, Länge);
                return erg;
            }
        }

        private static SymmetricAlgorithm Erzeuge(CryptMode Modus, string Zusatz)
        {
            SymmetricAlgorithm alg = Modus == CryptMode.TripleDES ? (SymmetricAlgorithm)TripleDES.Create() : Aes.Create();
            alg.Mode = CipherMode.CBC;
            alg.Padding = PaddingMode.PKCS7;
            alg.Key = LadeSchlüssel(Zusatz, Modus == CryptMode.TripleDES ? 24 : 32);
            return alg;
        }

        /// <summary>Verschlüsselt: zufälliger IV, dann der verschlüsselte Inhalt.</summary>
        private static byte[] Verschlüssele(byte[] Daten, string Zusatz, CryptMode Modus)
        {
            if (Daten == null)
                return null;
            using (var alg = Erzeuge(Modus, Zusatz))
            {
                alg.GenerateIV();
                using (var ms = new MemoryStream())
                {
                    ms.Write(alg.IV, 0, alg.IV.Length);
                    using (var cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write))
                        cs.Write(Daten, 0, Daten.Length);
                    return ms.ToArray();
                }
            }
        }

        private static byte[] Entschlüssele(byte[] Daten, string Zusatz, CryptMode Modus)
        {
            if (Daten == null || Daten.Length == 0)
                return Daten;
            using (var alg = Erzeuge(Modus, Zusatz))
            {
                int ivLänge = alg.BlockSize / 8;
                var iv = new byte[ivLänge];
                Buffer.BlockCopy(Daten, 0, iv, 0, ivLänge);
                alg.IV = iv;
                using (var dec = alg.CreateDecryptor())
                    return dec.TransformFinalBlock(Daten, ivLänge, Daten.Length - ivLänge);
            }
        }

        /// <summary>Verschlüsselt Bytes (Version 1 und 2 des Formats sind gleich: AES).</summary>
        public static byte[] Encrypt(byte[] Daten, string Zusatz = null, int Version = 2) => Verschlüssele(Daten, Zusatz, CryptMode.AES);

        public static byte[] Decrypt(byte[] Daten, string Zusatz = null, int Version = 2) => Entschlüssele(Daten, Zusatz, CryptMode.AES);

        public static byte[] EncryptString(string Text, string Zusatz = null, CryptMode Modus = CryptMode.AES)
            => Text == null ? null : Verschlüssele(Encoding.UTF8.GetBytes(Text), Zusatz, Modus);

        public static string DecryptString(byte[] Daten, string Zusatz = null, CryptMode Modus = CryptMode.AES)
        {
            if (Daten == null)
                return null;
            if (Daten.Length == 0)
                return string.Empty;
            return Encoding.UTF8.GetString(Entschlüssele(Daten, Zusatz, Modus));
        }

        public static string EncryptStringBase64(string Text, string Zusatz = null, int Version = 1)
            => Text == null ? null : Convert.ToBase64String(EncryptString(Text, Zusatz));

        public static string DecryptStringBase64(string Text, string Zusatz = null, int Version = 1)
            => string.IsNullOrEmpty(Text) ? Text : DecryptString(Convert.FromBase64String(Text), Zusatz);

        /// <summary>
        /// Verschlüsselt den Text zusammen mit dem Zeitpunkt, bis zu dem er gilt (MinValue: unbegrenzt).
        /// </summary>
        public static string EncryptStringX64(string Text, DateTime GültigBis, int Version)
            => Text == null ? null : EncryptStringBase64(GültigBis.Ticks.ToString() + "|" + Text, null, Version);

        /// <summary>
        /// Der Text mit nur den Zeichen, die die ANSI-Codepage (1252) darstellen kann; andere werden
        /// ersetzt (wie beim Speichern in ANSI-Spalten und Datenbank-Benutzernamen).
        /// </summary>
        public static string Unicode2Ansi_String(string Text)
        {
            if (Text == null)
                return null;
            var ansi = Encoding.GetEncoding(1252);
            return ansi.GetString(ansi.GetBytes(Text));
        }
    }
}
