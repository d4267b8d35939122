using System;
using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;

namespace Daten.Basis.IPC.Security
{
    /// <summary>
    /// ECDH auf der Kurve P-521 über BouncyCastle, an Stelle von ECDiffieHellmanCng, das unter Mono
    /// fehlt. Schlüssel werden als CNG-Blobs gelesen und geschrieben (Magic, Länge, X, Y[, D]; öffentlich
    /// 140 Bytes), der geteilte Schlüssel wie bei CNG mit der Hash-KDF: SHA-256 über das gemeinsame X.
    /// </summary>
    public sealed class EcdhP521 : IDisposable
    {
        private const int magicPublic = 0x354B4345, magicPrivate = 0x364B4345, laenge = 66; // "ECK5", "ECK6"
        private static readonly ECDomainParameters kurve = new ECDomainParameters(NistNamedCurves.GetByName("P-521"));
        private ECPrivateKeyParameters privat;
        private readonly ECPublicKeyParameters oeffentlich;

        /// <summary>Erzeugt ein neues Schlüsselpaar.</summary>
        public EcdhP521()
        {
            var gen = new ECKeyPairGenerator();
            gen.Init(new ECKeyGenerationParameters(kurve, new SecureRandom()));
            var paar = gen.GenerateKeyPair();
            privat = (ECPrivateKeyParameters)paar.Private;
            oeffentlich = (ECPublicKeyParameters)paar.Public;
        }

        private EcdhP521(ECPrivateKeyParameters Privat, ECPublicKeyParameters Oeffentlich) { privat = Privat; oeffentlich = Oeffentlich; }

        /// <summary>Liest einen privaten CNG-Blob (ECCPRIVATEBLOB).</summary>
        public static EcdhP521 Import(byte[] PrivateBlob)
        {
            var q = LiesPunkt(PrivateBlob, magicPrivate, out BinaryReader br);
            return new EcdhP521(new ECPrivateKeyParameters(new BigInteger(1, br.ReadBytes(laenge)), kurve), q);
        }

        /// <summary>Der öffentliche Schlüssel als CNG-Blob (ECCPUBLICBLOB, 140 Bytes).</summary>
        public byte[] PublicBlob
        {
            get
            {
                var q = oeffentlich.Q.Normalize();
                using var ms = new MemoryStream();
                var bw = new BinaryWriter(ms);
                bw.Write(magicPublic);
                bw.Write(laenge);
                bw.Write(BigIntegers.AsUnsignedByteArray(laenge, q.AffineXCoord.ToBigInteger()));
                bw.Write(BigIntegers.AsUnsignedByteArray(laenge, q.AffineYCoord.ToBigInteger()));
                return ms.ToArray();
            }
        }

        /// <summary>SHA-256 über die gemeinsame X-Koordinate mit dem öffentlichen Schlüssel der Gegenseite.</summary>
        public byte[] DeriveKeyMaterial(byte[] PublicBlob)
        {
            if (privat == null) throw new ObjectDisposedException(nameof(EcdhP521));
            var agr = new ECDHBasicAgreement();
            agr.Init(privat);
            byte[] z = BigIntegers.AsUnsignedByteArray(laenge, agr.CalculateAgreement(LiesPunkt(PublicBlob, magicPublic, out _)));
            using var sha = SHA256.Create();
            return sha.ComputeHash(z);
        }

        private static ECPublicKeyParameters LiesPunkt(byte[] Blob, int Magic, out BinaryReader br)
        {
            br = new BinaryReader(new MemoryStream(Blob ?? throw new ArgumentNullException(nameof(Blob))));
            if (br.ReadInt32() != Magic || br.ReadInt32() != laenge) throw new CryptographicException("Kein P-521-Schlüsselblob");
            var x = new BigInteger(1, br.ReadBytes(laenge));
            var y = new BigInteger(1, br.ReadBytes(laenge));
            return new ECPublicKeyParameters(kurve.Curve.ValidatePoint(x, y), kurve);
        }

        public void Dispose() { privat = null; }
    }
}
