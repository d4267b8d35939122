/*
 * Result codes: success, no data, unknown printer, or any other error.
 */
namespace FormularModul.CRXI_R2
{
    public enum EC
    {
        OK = 0,
        NO_DATA = 1,
        UNKNOWN_PRINTER = 2,
        UNKNOWN_ERROR = 3
    }
}
