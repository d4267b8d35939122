using System;

namespace DatabaseLibrary
{
    /// <summary>
    /// Die Grenzen der Demoversion sind erreicht (z. B. die Höchstzahl der Buchungen); der Datensatz wird nicht angelegt.
    /// </summary>
    public class ZephirDemoException : ApplicationException
    {
        public ZephirDemoException() : base("Die Grenzen der Demoversion sind erreicht.")
        {
        }
    }
}
