using System;

namespace Daten
{
    /// <summary>
    /// Meldet eine abgefangene Ausnahme über den VerweisManager (catch (ZephirDuplicateEntryException ex) { ex.SendException(); ... }).
    /// </summary>
    public static class AusnahmeErweiterungen
    {
        public static void SendException(this Exception Ex) => VerweisManager.SendException(Ex);
    }
}
