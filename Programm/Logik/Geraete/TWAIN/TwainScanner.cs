/*
 * Runs one blocking TWAIN scan for the given window handle. It opens a Twain session, lets the
 * user pick a source, installs a TwainMessageFilter and starts acquisition, then waits for the
 * transfer flag. Images are collected in the TransferReady handler. The session is torn down in
 * the Finished handler, which the filter raises right after TransferReady or on its own when the
 * source closes.
 */
using Daten;
using Daten.Geraete;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using WindowsControlLibrary.Misc;

namespace Logik.Geraete.TWAIN
  {
  public class TwainScanner : IDokumentScanner
    {
    #region Fields

    private IntPtr windowHandle;

    #endregion Fields

    public TwainScanner(IntPtr WindowHandle)
      {
      this.windowHandle = WindowHandle;
      }

    public event EventHandler ScanStart;
    public event EventHandler ScanAbgeschlossen;
    public event EventHandler ScanError;

    public ScannerDeviceInfo DeviceInfo { get; set; }

    public ScannerTreiberTyp TreiberTyp { get; set; }

    public bool IsFilteringBlankPages { get; set; }

    public string Bezeichnung { get; set; }

    public IEnumerable<Bitmap> Scan(bool DuplexScan)
      {
      TwainMessageFilter filter;

      try
        {
        var resultImages = new List<Bitmap>();
        var isTransferReady = false;
        var tw = new Twain();
        tw.Init(this.windowHandle);
        tw.Select();
        filter = new TwainMessageFilter(tw);
        // Removing the filter first stops later messages from reaching a session that is being
        // closed and finished.
        filter.Finished += (s, e) =>
        {
          Application.RemoveMessageFilter(filter);
          this.OnScanAbgeschlossen();
          tw.CloseSrc();
          tw.Finish();
        };
        filter.TransferReady += (s, e) =>
        {
          this.OnScanStart();
          resultImages = tw.TransferPictures();
          isTransferReady = true;
        };
        // The filter has to be registered before Acquire, because the source reports back through
        // messages in the application's message loop.
        Application.AddMessageFilter(filter);
        tw.Acquire();

        // Waits for the flag that only the TransferReady handler sets. If the source closes
        // without a transfer, resultImages is still the empty list created above.
        Extensions.WarteBis(() => isTransferReady, 25);

        return resultImages;
        }
      catch (Exception ex)
        {
        this.OnScanError();
        VerweisManager.SendeAusnahme(ex);
        return new List<Bitmap>();
        }
      }

    private void OnScanStart()
      {
      if (this.ScanStart != null) this.ScanStart(this, new EventArgs());
      }

    private void OnScanAbgeschlossen()
      {
      if (this.ScanAbgeschlossen != null) this.ScanAbgeschlossen(this, new EventArgs());
      }

    private void OnScanError()
      {
      if (this.ScanError != null) this.ScanError(this, new EventArgs());
      }
    }
  }
