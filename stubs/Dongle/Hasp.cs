// Plain stand-in for the .NET API of the licence dongle (Sentinel HASP/LDK, namespace Aladdin.HASP),
// whose runtime and keys cannot be had here. It ALWAYS REFUSES: every call reports that no protection
// key is available (HaspNotFound), so no licence is ever granted. It holds only the members that
// CallaTia.Lizenzen calls.
namespace Aladdin.HASP
{
    /// <summary>Result codes of the dongle API (the subset CallaTia.Lizenzen distinguishes).</summary>
    public enum HaspStatus
    {
        StatusOk = 0,
        InvalidHandle = 9,
        TooManyUsers = 10,
        AccessDenied = 11,
        HaspNotFound = 7,
        FeatureExpired = 41,
        FeatureNotFound = 31,
        NoApiDylib = 400,
    }

    /// <summary>The memory files of the key (the subset CallaTia.Lizenz reads).</summary>
    public enum HaspFiles
    {
        ReadWrite = 0xfff4,
        ReadOnly = 0xfffd,
    }

    /// <summary>A memory file of the key, read through a session.</summary>
    public sealed class HaspFile
    {
        internal HaspFile(HaspFiles FileId) { this.FileId = FileId; }

        public HaspFiles FileId { get; }

        /// <summary>The position in the file where the next read begins.</summary>
        public int FilePos { get; set; }

        /// <summary>Stand-in: no session, nothing is read.</summary>
        public HaspStatus Read(byte[] Buffer, int Offset, int Length) => HaspStatus.InvalidHandle;
    }

    /// <summary>A feature (licensable part) of the key, by number.</summary>
    public sealed class HaspFeature
    {
        private HaspFeature(int Feature) { this.Feature = Feature; }

        public int Feature { get; }

        public static HaspFeature FromFeature(int Feature) => new HaspFeature(Feature);
    }

    /// <summary>A session on one feature of the key.</summary>
    public sealed class Hasp
    {
        public Hasp(HaspFeature Feature) { this.Feature = Feature; }

        public HaspFeature Feature { get; }

        /// <summary>Stand-in: never logged in.</summary>
        public bool IsLoggedIn() => false;

        /// <summary>Stand-in: no key is available.</summary>
        public HaspStatus Login(string VendorCode, string Scope = null) => HaspStatus.HaspNotFound;

        public HaspStatus Logout() => HaspStatus.InvalidHandle;

        /// <summary>Stand-in: no session, no information.</summary>
        public HaspStatus GetSessionInfo(string Format, ref string Info)
        {
            Info = null;
            return HaspStatus.InvalidHandle;
        }

        /// <summary>A memory file of the key; reading it needs a session (the stand-in never has one).</summary>
        public HaspFile GetFile(HaspFiles FileId) => new HaspFile(FileId);

        /// <summary>Stand-in: the key encrypts nothing.</summary>
        public HaspStatus Encrypt(byte[] Data) => HaspStatus.InvalidHandle;

        /// <summary>Stand-in: the key decrypts nothing.</summary>
        public HaspStatus Decrypt(byte[] Data) => HaspStatus.InvalidHandle;

        /// <summary>Stand-in: no key is found for the query.</summary>
        public static HaspStatus GetInfo(string Scope, string Format, string VendorCode, ref string Info)
        {
            Info = null;
            return HaspStatus.HaspNotFound;
        }

        /// <summary>Stand-in: a licence update (V2C) cannot be applied to a key that is not there.</summary>
        public static HaspStatus Update(string UpdateData, ref string Acknowledge)
        {
            Acknowledge = null;
            return HaspStatus.HaspNotFound;
        }
    }
}
