  /*
   * Hands each Windows message to the Twain object during an acquisition and turns its verdict
   * into the Finished and TransferReady events. Any verdict other than Not marks the message as
   * handled, so it is not dispatched further.
   */
  using System;
  using System.Windows.Forms;

  namespace Logik.Geraete.TWAIN
  {

    public class TwainMessageFilter : IMessageFilter
    {
      private Twain zwei;

      public event EventHandler Finished;
      public event EventHandler TransferReady;

      public TwainMessageFilter(Twain Zwei) : base()
      {
        this.zwei = Zwei;
      }

      public bool PreFilterMessage(ref Message N)
      {
        // On a close request or confirmation, Finished is raised before the source is closed. On
        // TransferReady, TransferReady fires before Finished, and the source is not closed here.
        switch (this.zwei.PassMessage(ref N))
        {
          case TwainCommand.Not:

            return false;


          case TwainCommand.CloseRequest:
            this.OnFinished();
            this.zwei.CloseSrc();
            break;

          case TwainCommand.CloseOk:
            this.OnFinished();
            this.zwei.CloseSrc();
            break;

          case TwainCommand.TransferReady:
            this.OnTransferReady();
            this.OnFinished();
            break;

          case TwainCommand.DeviceEvent:

            break;
        }
        return true;
      }

      private void OnFinished()
      {
        if (this.Finished != null) this.Finished(this, new EventArgs());
      }
      private void OnTransferReady()
      {
        if (this.TransferReady != null) this.TransferReady(this, new EventArgs());
      }
    }

  }
