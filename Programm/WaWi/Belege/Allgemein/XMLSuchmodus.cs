/*
 * Filters documents by XML export state: all, exported only, or not exported.
 */
namespace WaWi.Belege.Allgemein
{
    public enum XMLsuchmodus
    {
        ALLE,
        NurExportierte,
        NichtExportierte
    }
}
