/*
 * Scanner contract: set device info, driver kind, blank-page filtering and label, then Scan yields
 * page bitmaps, optionally duplex; events are declared for start, completion and errors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Daten.Geraete
{
    public interface IDokumentScanner
    {
        event EventHandler ScanStart;
        event EventHandler ScanAbgeschlossen;
        event EventHandler ScanError;

        ScannerDeviceInfo DeviceInfo { get; set; }
        ScannerTreiberTyp TreiberTyp { get; set; }
        Boolean IsFilteringBlankPages { get; set; }
        String Bezeichnung { get; set; }

        IEnumerable<Bitmap> Scan(Boolean duplex);
    }

}
