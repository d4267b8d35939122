/*
 * Holds one process-wide, externally assigned instance of this abstract class.
 */
namespace Daten.Mgmt.Pim
{    
    public abstract class VerweisManager
    {
        /// <summary>
        /// Null until some code assigns it; any caller may replace it.
        /// </summary>
        public static Pim.VerweisManager Instanz { get; set; }
    }
}
