using System;
using System.Security.Cryptography;
using System.Text;

namespace CallaTia.Basis
{
    /// <summary>
    /// Die Datenbank-Konten der Benutzer: Kontoname Crypt(benutzer@mandant) und Kennwort
    /// Crypt(benutzer:kennwort@mandant). Der Wert ist ein SHA-256-Hash als Hex-Text, gleich für
    /// dieselbe Eingabe auf jedem Arbeitsplatz, und passt als MySQL-Benutzername (32 Zeichen).
    /// </summary>
    public static class CryptoClass
    {
        /// <summary>Kontoname oder -kennwort für MySQL/MariaDB: 32 Hex-Zeichen, groß.</summary>
        public static string Crypt(string Text) => Hex(Hash(Text), 16).ToUpperInvariant();

        /// <summary>Dasselbe für PostgreSQL: 64 Hex-Zeichen, klein.</summary>
        public static string Crypt2(string Text) => Hex(Hash(Text), 32);

        /// <summary>Verschlüsseltes Passwort als Blob (SMTP-Passwort in user).</summary>
        public static byte[] CryptPass(string Passwort) => PublicCryptoClass.EncryptString(Passwort ?? string.Empty);

        public static string DecryptPass(byte[] Blob) => Blob == null ? null : PublicCryptoClass.DecryptString(Blob);

        /// <summary>
        /// Der Passwort-Hash von MySQL/MariaDB (mysql_native_password) als SQL-Literal: '*' + SHA1(SHA1(Passwort)).
        /// </summary>
        public static string MySqlHashPassword(string Passwort)
        {
            using (var sha = SHA1.Create())
            {
                var h = sha.ComputeHash(sha.ComputeHash(Encoding.UTF8.GetBytes(Passwort ?? string.Empty)));
                return "'*" + Hex(h, h.Length).ToUpperInvariant() + "'";
            }
        }

        /// <summary>Der Passwort-Hash von PostgreSQL (md5) als SQL-Literal; Eingabe Passwort + Benutzer.</summary>
        public static string PostgreSqlHashPassword(string PasswortUndBenutzer)
        {
            using (var md5 = MD5.Create())
                return "'md5" + Hex(md5.ComputeHash(Encoding.UTF8.GetBytes(PasswortUndBenutzer ?? string.Empty)), 16) + "'";
        }

        private static byte[] Hash(string Text)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(Text ?? string.Empty));
        }

        private static string Hex(byte[] Bytes, int Anzahl)
        {
            var sb = new StringBuilder(Anzahl * 2);
            for (int i = 0; i < Anzahl; i++)
                sb.Append(Bytes[i].ToString("x2"));
            return sb.ToString();
        }
    }
}
