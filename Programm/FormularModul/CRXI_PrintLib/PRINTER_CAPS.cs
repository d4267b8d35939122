/*
 * Plain value struct holding a printer's X and Y resolution and its physical page size and
 * offsets, all as integers.
 */
using System.Drawing.Printing;
using CrystalDecisions.CrystalReports.Engine;

namespace FormularModul.CRXI_PrintLib
{
    public struct PRINTER_CAPS
    {
        public int DpiX;
        public int DpiY;

        public int PhysHeigth;
        public int PhysOffsX;
        public int PhysOffsY;
        public int PhysWidth;
    }
}
