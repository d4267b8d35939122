/*
 * Receives TAPI event callbacks from the COM server and turns two of them into .NET events. A call
 * notification for a call in offering state raises OnNewIncomingCall. A call-state change to
 * disconnected raises OnCallHangup. Other event types and call states are only written to the
 * trace and the console.
 */
using System;
using System.Runtime.InteropServices;

using TAPI3Lib;

namespace WindowsControlLibrary.TAPI
  {
  /// <summary>
  /// Diese Klasse dient als Wrapper, um den TAPI-COM-Server anzusteuern
  /// </summary>
  public class CallNotification : ITTAPIEventNotification
    {
    //Callback-Methode des COM-Servers
    public void Event(TAPI_EVENT TapiEvent, object pEvent)
      {
      // The concrete interface of pEvent depends on TapiEvent, so each case casts it to the
      // matching event interface. An event type not listed goes straight to the release below.
      switch(TapiEvent)
        {
        case TAPI_EVENT.TE_CALLNOTIFICATION:

          System.Diagnostics.Trace.WriteLine("Hörer abgenommen oder eingehender Anruf");
          ITCallNotificationEvent callEvent = (ITCallNotificationEvent)pEvent;
          // Only calls still in offering state count as new incoming calls. A notification in any
          // other state raises nothing.
          if(callEvent.Call.CallState == CALL_STATE.CS_OFFERING)
            {
            OnNewIncomingCall?.Invoke(callEvent.Call);
            }
          break;

        case TAPI_EVENT.TE_CALLSTATE:
          ITCallInfo callInfo = ((ITCallStateEvent)pEvent).Call;
          switch(callInfo.CallState)
            {
            case CALL_STATE.CS_INPROGRESS:
              System.Diagnostics.Trace.WriteLine("Ziffern eintippen...");

              break;

            case CALL_STATE.CS_CONNECTED:
              System.Diagnostics.Trace.WriteLine("Anruf angenommen");
              System.Console.WriteLine("Anruf angenommen");

              break;

            case CALL_STATE.CS_DISCONNECTED:
              System.Diagnostics.Trace.WriteLine("Aufgelegt");
              System.Console.WriteLine("Aufgelegt");
              OnCallHangup?.Invoke(callInfo);
              break;

            case CALL_STATE.CS_OFFERING:
              System.Diagnostics.Trace.WriteLine("Jemand ruft an!");
              System.Console.WriteLine("Jemand ruft an!");

              break;

            case CALL_STATE.CS_IDLE:
              System.Diagnostics.Trace.WriteLine("Call is created!");
              System.Console.WriteLine("Call is created!");

              break;
            }
          break;

        case TAPI_EVENT.TE_DIGITEVENT:
          ITDigitDetectionEvent myitdde = (ITDigitDetectionEvent)pEvent;
          System.Diagnostics.Trace.WriteLine("Dialed digit: " + myitdde);
          System.Console.WriteLine("Dialed digit: " + myitdde);

          break;

        case TAPI_EVENT.TE_GENERATEEVENT:
          ITDigitGenerationEvent myitdge = (ITDigitGenerationEvent)pEvent;
          System.Diagnostics.Trace.WriteLine("Dialed digit " + myitdge);
          System.Console.WriteLine("Dialed digit " + myitdge);

          break;

        case TAPI_EVENT.TE_PHONEEVENT:
          System.Diagnostics.Trace.WriteLine("A phone event!");
          System.Console.WriteLine("A phone event!");
          break;

        case TAPI_EVENT.TE_GATHERDIGITS:
          System.Diagnostics.Trace.WriteLine("Gather digit event!");
          System.Console.WriteLine("Gather digit event!");
          break;
        }
      // The wrapper for pEvent is released after every callback, including unlisted types, so no
      // code in this method may keep pEvent beyond it.
      Marshal.ReleaseComObject(pEvent);
      }

    #region Events

    /// <summary>
    /// Both call events hand subscribers the ITCallInfo taken from the event object.
    /// </summary>
    public delegate void CallEventHandler(ITCallInfo ici);

    /// <summary>
    /// Raised only for TE_CALLNOTIFICATION whose call is in CS_OFFERING.
    /// </summary>
    public event CallEventHandler OnNewIncomingCall;

    /// <summary>
    /// Raised only for TE_CALLSTATE when the call state is CS_DISCONNECTED.
    /// </summary>
    public event CallEventHandler OnCallHangup;

    public delegate void DigitEventHandler(ITDigitDetectionEvent idde);

    public event DigitEventHandler OnDialedDigitDetection;

    public delegate void GenerateEventHandler(ITDigitGenerationEvent idge);

    public event GenerateEventHandler OnDialedDigitGeneration;

    #endregion Events
    }
  }
