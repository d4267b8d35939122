/*
 * Maps each LizenzStatus value to a fixed two-letter code, with one catch-all code for anything
 * the switch does not list.
 */
namespace CallaTia.Basis
{
    /// <summary>
    /// Kurzzeichen der <see cref="LizenzStatus"/>-Werte für die Fehlercodes in Meldungen ("ZP-1-NF").
    /// </summary>
    public static class LicenseStatusHelper
    {
        public static string GetStatusCode(LizenzStatus Status)
        {
            switch (Status)
            {
                case LizenzStatus.OK: return "OK";
                case LizenzStatus.NotFound: return "NF";
                case LizenzStatus.NoFreeLicense: return "NL";
                case LizenzStatus.TRIALEXPIRED: return "TE";
                case LizenzStatus.BLOCKED: return "BL";
                case LizenzStatus.NotInitialized: return "NI";
                // Any value not matched above, including an undefined integer cast to
                // LizenzStatus, yields ER.
                default: return "ER";
            }
        }
    }
}
