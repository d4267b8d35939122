// Stand-in (plain) für die TWAIN-Hülle um twain_32.dll, die TwainScanner und TwainMessageFilter nutzen.
// Es gibt keinen TWAIN-Quellenmanager: Select meldet, dass keine Quelle da ist, so läuft der Fehlerweg des Scanners.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Logik.Geraete.TWAIN
{
    public enum TwainCommand { Not = -1, Null = 0, TransferReady = 1, CloseRequest = 2, CloseOk = 3, DeviceEvent = 4 }

    public class Twain
    {
        public void Init(IntPtr WindowHandle) { }
        public void Select() => throw new InvalidOperationException("Stand-in: keine TWAIN-Quelle vorhanden.");
        public void Acquire() => throw new InvalidOperationException("Stand-in: keine TWAIN-Quelle vorhanden.");
        public TwainCommand PassMessage(ref Message Msg) => TwainCommand.Not;
        public List<Bitmap> TransferPictures() => new List<Bitmap>();
        public void CloseSrc() { }
        public void Finish() { }
    }
}
