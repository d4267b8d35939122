/*
 * Bridges two in-process byte streams and a ClientWebSocket. After Connect, DoWork starts one
 * background loop that reads the Pp -> Ws stream and sends each chunk as a binary message, and
 * another that receives messages and writes them to the Ws -> Pp stream. Both loops and all sends
 * use the single CtsSession token, so cancelling it stops everything, and because the source is
 * never replaced, the client cannot send again afterwards. semaWriteLock serialises writes from
 * the loop, SendText and SendBinary. WebSocket_Closed is raised from Close and whenever the
 * receive loop ends.
 */
namespace Valnefen.RalvenorCore.WebSocketLibrary
{
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;

using Valnefen.Support;
using MsgLevel = Valnefen.Support.DebugHelper.MsgLevel;
using eExcp = Valnefen.Support.DebugHelper.eExcp;

using Daten.Basis.IPC;
using Daten.Basis.IPC.IO;

//================================================
// Reader & Writer    PNet !!
//================================================
public class RalvenorCore_WebSocket_Client : IDisposable, IRalvenorCore_WebSocketClient
{
  /// <summary>
  /// Shared by both loops and every send. Close, Cancel_ALL_Token and either loop on an
  /// OperationCanceledException cancel it, and it is never renewed.
  /// </summary>
  public readonly CancellationTokenSource CtsSession;
  public const int BUFFERSIZE = (1024);


  public const int No_Error    = 0;
  public const int Err_Timeout = -1;
  public const int Err_Canceled = -2;

  public int  ReadTimeout { get; set; } = 30000;
  public int WriteTimeout { get; set; } = 30000;

  /// <summary>
  /// One receive and one send at a time, which is all that a ClientWebSocket allows in parallel.
  /// </summary>
  private readonly SemaphoreSlim semaReadLock = new SemaphoreSlim(1, 1);
  private readonly SemaphoreSlim semaWriteLock = new SemaphoreSlim(1, 1);

  private readonly bool autoResize = true;
  //====================================================

  private readonly ArraySegmentStream assPp2Ws;
  private readonly ArraySegmentStream assWs2Pp;
  private bool isDisposed = false;
  private Task tskReaderPp;
  private Task<WebSocketReceiveResult> tskReaderWs;
  private ClientWebSocket webSocket = null;
  /// <summary>
  /// Tallies of receive calls and bytes received, used only for the debug line.
  /// </summary>
  private long writeAmount = 0;
  private int  writeCount  = 0;

  //=======================================
  // Public
  //=======================================
  public RalvenorCore_WebSocket_Client(ArraySegmentStream assPp2Ws, ArraySegmentStream assWs2Pp, CancellationTokenSource ctsSession = null, bool autoResize = true)
  {
    // The client takes ownership of both streams and of the token source, whether passed in or
    // created here, and disposes all of them in Dispose. Setting Name changes the caller's stream
    // objects.
    webSocket = new ClientWebSocket();
    this.assPp2Ws = assPp2Ws; this.assPp2Ws.Name = "Pp -> Ws";
    this.assWs2Pp = assWs2Pp; this.assWs2Pp.Name = "Ws -> Pp";
    this.autoResize  = autoResize;
    this.CtsSession = ctsSession ?? new CancellationTokenSource();
  }

  //=======================================
  public Uri Uri { get; private set; }
  public WebSocketState WebSocketState
  {
    get { return webSocket.State; }
  }
  public event WebSocketClosedEvent       WebSocket_Closed;


  public delegate void WebSocketClosedEvent();


  //=======================================
  private void sendWsBinary(ArraySegment<byte> buffer, CancellationToken token)
  {
    string func = MethodNameHelper.CallerMemberName(this);
    string str = DebugHelper.Array2HexString(buffer);
    // Every outgoing chunk is hex-dumped to the debug output; the send is waited for before
    // returning, so the caller can then reuse the buffer.
    DebugHelper.Notify_Method(func, $"\r\n{str}");

    semaWriteLock.Wait(token);
    webSocket.SendAsync(buffer, WebSocketMessageType.Binary, true, token).Wait(token);
    semaWriteLock.Release();
  }

  //=======================================
  private void wait4WasZuLesen_Pp2Ws(ArraySegmentStream stream)
  {
    // One buffer serves every read, because sendWsBinary finishes sending before the next
    // ReadAsync overwrites it.
    byte[] DataHeap = new byte[BUFFERSIZE];
    CancellationToken token = CtsSession.Token;

    try
    {
      while (!CtsSession.IsCancellationRequested)
      {
        var task = stream.ReadAsync(DataHeap, 0, DataHeap.Length, token);
        task.Wait(token);
        // task.Result is the number of bytes read, so a 300-byte read sends a 300-byte message
        // even though DataHeap holds 1024.
        ArraySegment<byte> buffer = new ArraySegment<byte>(DataHeap, 0, task.Result);
        sendWsBinary(buffer, token);
      }
    }
    catch (OperationCanceledException ox)
    {
      string msg = ox.Message;
      // Cancelling the session here also stops the receive loop.
      if (!CtsSession.IsCancellationRequested)
      {
        CtsSession.Cancel();
      }
    }
    catch (AggregateException ax)
    {
      DebugHelper.DebugMsgStc(">>> [Clt] wait4WasZuLesen_Pp2Ws BEGIN [agr] >>>");
      foreach (var x in ax.InnerExceptions)
      {
        if (x is WebSocketException)
        {
          // A WebSocketException on a socket already Closed or Aborted counts as a normal end:
          // subscribers are told and the loop returns quietly. Anything else is rethrown and
          // faults tskReaderPp.
          WebSocketState wSocketState = webSocket.State;
          if (wSocketState == WebSocketState.Closed ||
              wSocketState == WebSocketState.Aborted)
          {
            DebugHelper.DebugMsgStc(">>> [Clt] wait4WasZuLesen_Pp2Ws END [agr] >>>");
            WebSocket_Closed?.Invoke();
            return;
          }
        }
      }
      DebugHelper.DebugMsgStc(">>> [Clt] wait4WasZuLesen_Pp2Ws END [agr] >>>");
      throw;
    }
    catch (Exception ex)
    {
      string msg = ex.Message;
      // Any other exception is only logged, and the loop ends without cancelling the session.
      DebugHelper.DebugMsgStc($">>> [Clt] WebSocketClient::wait4WasZuLesen_Pp2Ws EXC {ex.Message} >>>");
    }
  }

  //=======================================
  private WebSocketReceiveResult wait4WasZuLesen_Ws2Pp()
  {
    CancellationToken token = CtsSession.Token;
    // Runs only on an open socket with a live session; otherwise it returns an empty Close result
    // at once.
    if (webSocket.State == WebSocketState.Open && !CtsSession.IsCancellationRequested)
    {
      WebSocketReceiveResult result = null;

      try
      {
        while (!CtsSession.IsCancellationRequested)
        {
          semaReadLock.Wait(token);
          // A new buffer per receive means a segment handed to assWs2Pp is never overwritten by a
          // later receive.
          byte[] DataHeap = new byte[BUFFERSIZE];
          ArraySegment<byte> buffer = new ArraySegment<byte>(DataHeap);

          // Each call yields at most 1024 bytes, so a longer message arrives over several passes,
          // each written on separately; EndOfMessage is not checked.
          var task = webSocket.ReceiveAsync(buffer, token);
          task.Wait(token);
          semaReadLock.Release();
          result = task.Result;
          this.writeCount++;

          int current = result.Count;
          this.writeAmount += current;

          DebugHelper.DebugMsgStc($"WRITE_2_WS [2] Cur={result.Count} / Sum={this.writeAmount} Cnt=({writeCount})");

          // Trims the array so its length equals the received count; for example, 300 bytes give a
          // 300-element array. On a full 1024-byte receive, or when autoResize is false, the whole
          // array is passed on.
          if (this.autoResize &&
              current < BUFFERSIZE)
          {
            Array.Resize(ref DataHeap, current);
            buffer = new ArraySegment<byte>(DataHeap);
          }

          this.assWs2Pp.Write(buffer);
          // A close frame ends the loop after its data has been written.
          if (result.CloseStatus.HasValue) break;
        }
      }
      catch (OperationCanceledException ox)
      {
        string msg = ox.Message;
        if (!CtsSession.IsCancellationRequested)
        {
          CtsSession.Cancel();
        }
      }
      catch (AggregateException ax)
      {
        DebugHelper.DebugMsgStc(">>> [Clt] wait4WasZuLesen_Ws2Pp BEGIN [agr] >>>");
        foreach (var x in ax.InnerExceptions)
        {
          if (x is WebSocketException)
          {
            WebSocketState wSocketState = webSocket.State;
            if (wSocketState == WebSocketState.Closed ||
                wSocketState == WebSocketState.Aborted)
            {
              DebugHelper.DebugMsgStc(">>> [Clt] wait4WasZuLesen_Ws2Pp END [agr] >>>");

              // Cancels the session so the send loop stops too, then reports a Close result.
              CtsSession.Cancel();
              WebSocket_Closed?.Invoke();
              return new WebSocketReceiveResult(0, WebSocketMessageType.Close, true);
            }
          }
        }
        DebugHelper.DebugMsgStc(">>> [Clt] wait4WasZuLesen_Ws2Pp END [agr] >>>");
        throw;
      }
      catch (Exception ex)
      {
        DebugHelper.DebugMsgStc(">>> [Clt] wait4WasZuLesen_Ws2Pp BEGIN >>>");
        DebugHelper.DebugMsgStc(ex.Message);
        if (ex.InnerException != null)
        {
          DebugHelper.DebugMsgStc(ex.InnerException.StackTrace);
        }
        DebugHelper.DebugMsgStc(">>> [Clt] wait4WasZuLesen_Ws2Pp END >>>");
        throw;
      }
      finally
      {
        // Runs on every exit from the try, including the Closed/Aborted path that already raised
        // the event, so subscribers may be called more than once.
        WebSocket_Closed?.Invoke();
      }
      return result ?? new WebSocketReceiveResult(0, WebSocketMessageType.Close, true); ;
    }
    {
      // Reached only when the check above fails, since the if branch always returns.
      return new WebSocketReceiveResult(0, WebSocketMessageType.Close, true);
    }
  }

  //=======================================
  public void Cancel_ALL_Token()
  {
    DebugHelper.DebugMsgStc(">>> [Clt] Cancel_ALL_Token BEGIN >>>");
    // Ends both loops. Later sends fail with cancellation because CtsSession is never replaced.
    CtsSession.Cancel();
    DebugHelper.DebugMsgStc(">>> [Clt] Cancel_ALL_Token END >>>");
  }

  //=======================================
  public void SendText(string text)
  {
    // The text is UTF-8 encoded and sent as one complete Text message.
    byte[] msg = Encoding.UTF8.GetBytes(text);
    string str = DebugHelper.Array2HexString(msg);
    DebugHelper.DebugMsgStc($"*** Clt-WRITE Ws:\r\n{str}");

    // Unlike SendBinary, this has no timeout beyond the session token.
    semaWriteLock.Wait(CtsSession.Token);
    try
    {
      webSocket.SendAsync(new ArraySegment<byte>(msg), WebSocketMessageType.Text, true, CtsSession.Token).Wait(CtsSession.Token);
    }
    finally
    {
      semaWriteLock.Release();
    }
  }
  public int SendBinary(byte[] data)
  {
    // Returns No_Error (0), Err_Timeout (-1) when either the lock or the send exceeds
    // WriteTimeout, or Err_Canceled (-2) once the session is cancelled. With the default 30000 ms,
    // a call can wait about 60 s, and other failures, such as a faulted send, are rethrown.
    string func = MethodNameHelper.CallerMemberName(this);

    try
    {
      string str = DebugHelper.Array2HexString(data);
      DebugHelper.Notify_Method(func, $"\r\n{str}");

      if (!semaWriteLock.Wait(WriteTimeout, CtsSession.Token)) return Err_Timeout;
      bool wait;
      try
      {
        wait = webSocket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, CtsSession.Token)
                        .Wait(WriteTimeout, CtsSession.Token);
      }
      finally
      {
        semaWriteLock.Release();
      }

      if (wait) return No_Error;
      return Err_Timeout;
    }
    catch (OperationCanceledException)
    {
      return Err_Canceled;
    }
    catch (Exception ex)
    {
      string msg1 = ex.Message;
      throw;
    }
  }

  //=======================================
  public void Close()
  {
    Close(WebSocketCloseStatus.NormalClosure, "Successfull close");
  }
  public void Close(WebSocketCloseStatus webSocketCloseStatus = WebSocketCloseStatus.NormalClosure, string statusDescription = "X")
  {
    // Nothing happens, and no event is raised, when the socket is already Closed or has received
    // the peer's close.
    WebSocketState wSocketState = webSocket.State;
    if (wSocketState == WebSocketState.Closed ||
        wSocketState == WebSocketState.CloseReceived)
    {
      return;
    }

    try
    {
      // The close handshake is sent only from Open; in other states control goes straight to the
      // finally, which still cancels the session and raises WebSocket_Closed. Errors are only
      // logged.
      if (webSocket.State == WebSocketState.Open)
      {
        DebugHelper.DebugMsgStc(">>> [Clt] WebSocketClient::Close BEGIN >>>");
        CancellationToken token = CtsSession.Token;
        webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Ralvenor Client beendet", token).Wait(token);
      }
    }
    catch (Exception ex)
    {
      string msg = ex.Message;
      DebugHelper.DebugMsgStc(">>> [Clt] WebSocketClient::Close EXCEPTION >>>");
    }
    finally
    {
      DebugHelper.DebugMsgStc(">>> [Clt] WebSocketClient::Close END >>>");
      this.Cancel_ALL_Token();
      WebSocket_Closed?.Invoke();
    }
  }

  //=======================================
  public bool Connect(Uri uri)
  {
    try
    {

      string scheme = uri.Scheme;
      // Any scheme other than ws or wss causes an ArgumentException, which the last catch
      // rethrows.
      if (scheme != "ws" && scheme != "wss")
      {
        throw new ArgumentException("ws:// oder wss:// erwartet.");
      }

      this.Uri = uri;

      // A ClientWebSocket can connect only once, so each Connect starts from a fresh instance.
      webSocket.Dispose();
      webSocket = new ClientWebSocket();

      CancellationToken token = CtsSession.Token;
      // Returns false when the socket is not connected within 3 s; a cancelled session also yields
      // false.
      return webSocket.ConnectAsync(this.Uri, token).Wait(3_000, token);
    }
    catch (OperationCanceledException)
    {
      return false;
    }
    catch (AggregateException ax)
    {
      // The first WebSocketException inside the AggregateException is thrown directly so callers
      // see the socket error; if there is none, the AggregateException itself is rethrown.
      foreach (var x in ax.InnerExceptions)
      {
        if (x is WebSocketException xx)
        {
          // We want the first item in the wrapped exception chain
          throw xx;
        }
      }
      throw;
    }
    catch (Exception ex)
    {
      string msg1 = ex.Message;
      throw;
    }
  }

  //=======================================
  public void Disconnect(WebSocketCloseStatus webSocketCloseStatus = WebSocketCloseStatus.NormalClosure
                       , string statusDescription = "X")
  {
    WebSocketState wSocketState = webSocket.State;
    if (wSocketState == WebSocketState.Closed ||
        wSocketState == WebSocketState.CloseReceived)
    {
      return;
    }

    DebugHelper.DebugMsgStc(">>> [Clt] WebSocketClient::Disconnect BEGIN >>>");

    try
    {
      // A separate 10 s token replaces the session token, so Disconnect still closes after the
      // session was cancelled and gives up after 10 s. It never cancels the session.
      CancellationToken token = CtsSession.Token;
      CancellationTokenSource cts = new CancellationTokenSource(10_000);
      token = cts.Token;

      webSocket.CloseAsync(webSocketCloseStatus, statusDescription, token)
               .Wait(token);
    }
    catch (Exception ex)
    {
      string msg = ex.Message;
    }
    finally
    {
      // The socket is always replaced with a fresh, unconnected one, so Connect can be called
      // again while the session is live.
      webSocket.Dispose();
      webSocket = new ClientWebSocket();

      DebugHelper.DebugMsgStc(">>> [Clt] WebSocketClient::Disconnect END >>>");
    }
  }

  //=======================================
  public void Dispose()
  {
    // The flag makes repeated calls do nothing, errors are ignored, and the session is disposed
    // without being cancelled first.
    if (!isDisposed)
    {
      this.isDisposed = true;

      try { CtsSession.Dispose(); } catch { }
      try { webSocket .Dispose(); } catch { }
      try { assPp2Ws  .Dispose(); 
            assWs2Pp  .Dispose(); 
            semaReadLock .Dispose();
            semaWriteLock.Dispose();
      } 
      catch { }
    }
  }

  //=======================================
  public void DoWork()
  {
    try
    { 
        // Both loops run on the thread pool and are not awaited, so failures surface only on
        // tskReaderPp and tskReaderWs. Call this after Connect, because the receive loop returns
        // at once unless the socket is open.
        this.tskReaderPp = Task.Run(() =>
        {
          wait4WasZuLesen_Pp2Ws(this.assPp2Ws);
        });
        this.tskReaderWs = Task.Run(wait4WasZuLesen_Ws2Pp);
    }
    catch (Exception ex)
    {
      string msg = ex.Message;
      throw;
    }
  }
}
}
