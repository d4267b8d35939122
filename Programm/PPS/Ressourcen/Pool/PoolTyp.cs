/*
 * Two pool kinds with implicit values 0 and 1, Maschinenpool the default.
 */
using DatabaseLibrary;

namespace PPS.Ressourcen.Pool
{
    public enum PoolTyp
    {
        Maschinenpool,
        Arbeitskraftpool
    }
}
