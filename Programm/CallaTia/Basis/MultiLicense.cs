namespace CallaTia.Basis
{
    /// <summary>
    /// Lizenztypen, von denen der Dongle mehr als eine Lizenz hält (mehrere Benutzer gleichzeitig).
    /// </summary>
    public static class MultiLicense
    {
        public static bool Check(LizenzTyp Typ) => Lizenzen.GetLicenseCount(Typ) > 1;
    }
}
