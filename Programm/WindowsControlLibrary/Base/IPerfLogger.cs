/*
 * Exposes a settable form number, the only member of IPerfLogger.
 */
using Tools;
using System.Timers;
using DatabaseLibrary;

namespace WindowsControlLibrary.Base
{
    public interface IPerfLogger
    {
        int FormNr { get; set; }
    }
}
