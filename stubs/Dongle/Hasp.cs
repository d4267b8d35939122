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
