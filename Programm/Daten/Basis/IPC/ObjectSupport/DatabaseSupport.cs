/*
 * Gathers shared helpers for the IPC layer: fixed number/flag pairs chosen from two tri-state
 * values, a sorted list with a free tag, a wait-for-all routine built from repeated WaitAny calls,
 * a family of marker attributes, and static logging switches kept as bits. The wait routine
 * spreads one deadline over its successive waits, and an optional urgent event can cut it short.
 * LogFlags keeps the global switches in one static BitVector32. LogTrmReader and LogWebSocket each
 * keep their own detail vector but reuse the protected masks, so their Open/Read/Write/Close
 * switches do not affect each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DatabaseLibrary.Misc;


namespace Daten.Basis.IPC.ObjectSupport
{
/// <summary>
/// Each pair holds a number and a flag that is true for the eq_ fields and false for the neq_
/// fields.
/// </summary>
public static class SearchHelper
{
  /// <summary>
  /// Active decides first, and Gesperrt is looked at only when Active is neither wahr nor falsch.
  /// For example, Active=wahr gives (1,true) whatever Gesperrt is, while an undecided Active with
  /// Gesperrt=falsch gives (-1,false). Every other combination falls through to (0,false), the same
  /// pair as Any.
  /// </summary>
  public static KeyValuePair<int, bool> Supplementor(eTriState Active, eTriState Gesperrt)
  {
    if (Active == eTriState.wahr) return eq_1;
    if (Active == eTriState.falsch) return eq_0;

    if (Gesperrt == eTriState.wahr) return eq_n1;
    if (Gesperrt == eTriState.falsch) return neq_n1;

    return neq_0;
  }

  public static KeyValuePair<int, bool> Active { get => eq_1; }
  public static KeyValuePair<int, bool> Any { get => neq_0; }
  public static KeyValuePair<int, bool> Inactive { get => eq_0; }
  public static KeyValuePair<int, bool> Locked { get => eq_n1; }
  public static KeyValuePair<int, bool> NotLocked { get => neq_n1; }

  private readonly static KeyValuePair<int, bool> eq_0 = new KeyValuePair<int, bool>(0, true);
  private readonly static KeyValuePair<int, bool> eq_1 = new KeyValuePair<int, bool>(1, true);
  private readonly static KeyValuePair<int, bool> neq_0 = new KeyValuePair<int, bool>(0, false);
  private readonly static KeyValuePair<int, bool> eq_n1 = new KeyValuePair<int, bool>(-1, true);
  private readonly static KeyValuePair<int, bool> neq_n1 = new KeyValuePair<int, bool>(-1, false);

}

/// <summary>
/// Sorted list that adds only a settable Tag object; the parameterless constructor leaves Tag null.
/// </summary>
public class ZSortedList<K, V> : SortedList<K, V>
{
  public ZSortedList() { }
  public ZSortedList(object tag) { Tag = tag; }
  public object Tag { get; set; }
}

}
namespace System.Threading
{
using MsgLevel = Valnefen.Support.DebugHelper.MsgLevel;
using System.Net.Sockets;
using DatabaseLibrary;

/// <summary>
/// Waits for every handle by calling WaitAny repeatedly and dropping each handle that signals,
/// rather than using WaitHandle.WaitAll, which rejects several handles on an STA thread.
/// </summary>
public static class WaitHandle_STA
{
  //==============================================
  public static bool WaitAll(WaitHandle[] waitHandlesExtern) => WaitAll(new List<WaitHandle>(waitHandlesExtern), -1);
  public static bool WaitAll(WaitHandle[] waitHandlesExtern, TimeSpan timeout)
  {
    // The span is cut to whole milliseconds, and any negative result becomes -1; a span above
    // int.MaxValue milliseconds makes Convert.ToInt32 throw OverflowException.
    int ms = Convert.ToInt32(timeout.Ticks / TimeSpan.TicksPerMillisecond);
    return WaitAll(new List<WaitHandle>(waitHandlesExtern), (ms < 0) ? -1 : ms);
  }
  public static bool WaitAll(WaitHandle[] waitHandlesExtern, int millisecondsTimeout)
   => WaitAll(new List<WaitHandle>(waitHandlesExtern), millisecondsTimeout);

  public static bool WaitAll(List<WaitHandle> waitHandlesExtern, int millisecondsTimeout)
  {
    bool urgentFlag;
    Type exceptionType;

    // No urgent event is passed, so urgentFlag stays false, and both out values are discarded.
    return WaitAll_Ex(waitHandlesExtern, millisecondsTimeout, null, out urgentFlag, out exceptionType);
  }

  // (-1) means infinit
  public static bool WaitAll_Ex(List<WaitHandle> waitHandlesExtern, int millisecondsTimeout, EventWaitHandle urgent, out bool urgentFlag, out Type exceptionType)
  {
    urgentFlag = false;
    exceptionType = null;

    // num fixes the number of passes: each pass retires at most one handle, so every handle must
    // signal within num WaitAny calls or the method returns false.
    int num = waitHandlesExtern.Count;

    if (num == 0)
    {
      return true;
    }

    try
    {
      // The method works on a copy, so the caller's list is not shortened as handles are removed.
      var waitHandles0 = waitHandlesExtern.ToList();

      if (urgent != null)
      {
        // Urgent is appended last. Because WaitAny reports the lowest signaled index, an external
        // handle that signals at the same time wins that pass, and urgent is then caught by the
        // WaitOne(0) check at the start of the next pass.
        waitHandles0.Add(urgent);
      }

      int tlmzt, limit0;
      int deadline = 0;
      if (millisecondsTimeout == -1)
      {
        tlmzt = int.MaxValue;  // wenn urgent erscheint
        limit0 = int.MaxValue;   // wenn alle gleichzeitig erscheinen
      }
      else
      {
        // The total timeout is a deadline; each wait uses the time still left before it, so
        // time not used by early signals carries over to later waits.
        tlmzt = Math.DivRem(millisecondsTimeout, num, out limit0);
        // Example: 1000 ms over 3 handles gives tlmzt 333 and limit0 1, while 2 ms over 5 handles
        // gives 0, which is raised to 1. Before each wait the value is replaced by the time left
        // until the deadline.
        if (tlmzt == 0) tlmzt = 1;
        // unchecked lets the sum wrap instead of throwing when TickCount is near int.MaxValue; the
        // later subtraction wraps back to the correct remaining milliseconds.
        deadline = unchecked(Environment.TickCount + millisecondsTimeout);
      }

      WaitHandle[] waitHandles;
      for (int i = 0; i < num; i++)
      {
        if (urgent != null)
        {
          if (urgent?.WaitOne(0) == true)
          {
            urgentFlag = true;
            return false;
          }
        }

        // A fresh array each pass matches the shrinking list, so the index WaitAny returns refers
        // to the current handles.
        waitHandles = waitHandles0.ToArray();
        if (millisecondsTimeout > -1)
        {
          // With 1000 ms in total and the first handle signaling after 400 ms, the second wait
          // gets about 600 ms. Once the deadline has passed, the wait becomes 0 and the remaining
          // passes only poll.
          tlmzt = unchecked(deadline - Environment.TickCount);
          if (tlmzt < 0) tlmzt = 0;
        }
        // WaitAny may return the urgent handle's index too; it then aborts with false and urgentFlag set.
        int index = WaitHandle.WaitAny(waitHandles, tlmzt);
        // A timeout returns WaitHandle.WaitTimeout (258), which is out of range because WaitAny
        // takes at most 64 handles, so nothing is removed and the loop goes on to its next pass.
        if (index >= 0 && index < waitHandles0.Count)
        {
          if (urgent != null && waitHandles[index] == urgent)
          {
            urgentFlag = true;
            return false;
          }
          waitHandles0.Remove(waitHandles[index]);

          // The wait is complete when no handle remains, or only the urgent event remains, since
          // urgent is not one of the handles being waited for.
          if (waitHandles0.Count == 0 ||
             (waitHandles0.Count == 1 && (waitHandles0[0] == urgent)))
          {
            return true;
          }
        }
        if (millisecondsTimeout > -1)
        {
          // At i == num - 2 the remainder is added; each wait recomputes its time from the
          // deadline, so this has no further effect.
          if (i == num - 2)
          {
            tlmzt += limit0;
            if (tlmzt <= 0) tlmzt = 1;
          }
        }
      }
    }
    catch (System.Threading.ThreadAbortException)
    {
      // Thread abort and interrupt pass straight through, with no trace and no exceptionType.
      throw;
    }
    catch (System.Threading.ThreadInterruptedException)
    {
      throw;
    }
    catch (Exception exc)
    {
      // The type is stored in the out parameter before the exception is rethrown.
      exceptionType = exc.GetType();

      System.Diagnostics.Trace.WriteLine(exc.Message);
      System.Diagnostics.Trace.WriteLine(Valnefen.Support.DebugHelper.DbgFish1rl + " @@@###@@@ Thread " + exc.Message + " WaitAll");

      throw;
    }
    // Reached when the passes run out with handles still unsignaled, for example after a timeout.
    return false;
  }
}
}
namespace Daten.Basis.IPC
{
using System;
using System.Linq;
using System.Runtime;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using System.Collections.Specialized;
using MsgLevel = Valnefen.Support.DebugHelper.MsgLevel;

//================================
// IPC ATTRIBUTES
//================================
public class IPCAttribute : Attribute
{
  public IPCAttribute()
  {
  }
}

/// <summary>
/// Each class in this family exposes one shared instance of its own type through a static A field;
/// in the subclasses, new hides the parent's A.
/// </summary>
public class CommandIPCAttribute : IPCAttribute
{
  public static new readonly CommandIPCAttribute A = new CommandIPCAttribute();
}
public class DataTypeIPCAttribute : IPCAttribute
{
  public static new readonly DataTypeIPCAttribute A = new DataTypeIPCAttribute();
}
public class DummyIPCAttribute : IPCAttribute
{
  public static new readonly DummyIPCAttribute A = new DummyIPCAttribute();
}
public class InformationIPCAttribute : IPCAttribute
{
  public static new readonly InformationIPCAttribute A = new InformationIPCAttribute();
}
public class Logon_CommandIPCAttribute : CommandIPCAttribute
{
  public static new readonly Logon_CommandIPCAttribute A = new Logon_CommandIPCAttribute();
}
public class Logon_StatusIPCAttribute : StatusIPCAttribute
{
  public static new readonly Logon_StatusIPCAttribute A = new Logon_StatusIPCAttribute();
}
public class MAPI_CommandIPCAttribute : CommandIPCAttribute
{
  public static new readonly MAPI_CommandIPCAttribute A = new MAPI_CommandIPCAttribute();
}
public class MAPI_StatusIPCAttribute : StatusIPCAttribute
{
  public static new readonly MAPI_StatusIPCAttribute A = new MAPI_StatusIPCAttribute();
}

public class MAPI_DataTypeIPCAttribute : DataTypeIPCAttribute
{
  public static new readonly MAPI_DataTypeIPCAttribute A = new MAPI_DataTypeIPCAttribute();
}
public class StatusIPCAttribute : IPCAttribute
{
  public static new readonly StatusIPCAttribute A = new StatusIPCAttribute();
}
public class PayloadIPCAttribute : IPCAttribute
{
  public static new readonly PayloadIPCAttribute A = new PayloadIPCAttribute();
}
public class RestrictedAttribute : IPCAttribute
{
  public static new readonly RestrictedAttribute A = new RestrictedAttribute();
}
public class Ralvenor_CommandIPCAttribute : CommandIPCAttribute
{
  public static new readonly Ralvenor_CommandIPCAttribute A = new Ralvenor_CommandIPCAttribute();
}
public class Ralvenor_StatusIPCAttribute : StatusIPCAttribute
{
  public static new readonly Ralvenor_StatusIPCAttribute A = new Ralvenor_StatusIPCAttribute();
}

}
namespace Daten.Basis.IPC
{
using System;
using System.Collections.Specialized;
using System.Runtime;

/// <summary>
/// Each bool property reads or writes one mask in the static bv32Global. Because BitVector32's int
/// indexer tests whether every bit of the mask is set, a single-bit mask acts as a plain flag.
/// LogTrmReader.Crypto1 and similar calls reach the same global vector.
/// </summary>
public class LogFlags
{
  private static BitVector32 bv32Global = new BitVector32();
  private static BitVector32 bv32TrmRdr = new BitVector32();
  /// <summary>
  /// Global masks use the four low bits and the five top bits. BitAux5 is the sign bit, so it needs
  /// unchecked to fit in an int.
  /// </summary>
  protected const int BitCrypto1   = 0x00000001;
  protected const int BitWatchDog1 = 0x00000002;
  protected const int BitNpServer1 = 0x00000004;
  protected const int BitTerminalReader = 0x00000008;
  protected const int BitAux1       = 0x08000000;
  protected const int BitAux2       = 0x10000000;
  protected const int BitAux3       = 0x20000000;
  protected const int BitAux4       = 0x40000000;
  protected const int BitAux5 = unchecked((int)0x80000000);

  /// <summary>
  /// Detail masks are applied only to each derived class's own vector, so they can overlap the
  /// global masks without conflict.
  /// </summary>
  protected const int BitOpen       = 0x00000001;
  protected const int BitRead       = 0x00000002;
  protected const int BitWrite      = 0x00000004;
  protected const int BitClose      = 0x00000008;
  protected const int BitCreate     = 0x02000000;
  protected const int BitDestroy    = 0x04000000;

  /// <summary>
  /// Sets the defaults before any static member is first used: Crypto1 and Aux5 start off, and the
  /// rest start on.
  /// </summary>
  static LogFlags()
  {
    Crypto1 = false;

    // Flags
    WatchDog1 = true;
    NpServer1 = true;
    TerminalReader = true;
    Aux1 = true;
    Aux2 = true;
    Aux3 = true;
    Aux4 = true;
    Aux5 = false;
  }
  /// <summary>
  /// Replaces every global switch at once and discards the defaults; for example, Init(0x6) leaves
  /// only WatchDog1 and NpServer1 on. The static constructor always runs first, so Init overrides
  /// it.
  /// </summary>
  public static void Init (int value)
  {
    bv32Global = new BitVector32(value);
  }

  public static bool Crypto1
  {
    get => bv32Global[BitCrypto1];
    set => bv32Global[BitCrypto1] = value;
  }

  public static bool WatchDog1
  {
    get => bv32Global[BitWatchDog1];
    set => bv32Global[BitWatchDog1] = value;
  }
  public static bool NpServer1
  {
    get => bv32Global[BitNpServer1];
    set => bv32Global[BitNpServer1] = value;
  }
  public static bool TerminalReader
  {
    get => bv32Global[BitTerminalReader];
    set => bv32Global[BitTerminalReader] = value;
  }
  public static bool Aux1
  {
    get => bv32Global[BitAux1];
    set => bv32Global[BitAux1] = value;
  }
  public static bool Aux2
  {
    get => bv32Global[BitAux2];
    set => bv32Global[BitAux2] = value;
  }
  public static bool Aux3
  {
    get => bv32Global[BitAux3];
    set => bv32Global[BitAux3] = value;
  }
  public static bool Aux4
  {
    get => bv32Global[BitAux4];
    set => bv32Global[BitAux4] = value;
  }
  public static bool Aux5
  {
    get => bv32Global[BitAux5];
    set => bv32Global[BitAux5] = value;
  }

}

//=============================================================
// Logging Details
//=============================================================
public class LogTrmReader : LogFlags
{
  /// <summary>
  /// This vector is private to LogTrmReader, so setting LogTrmReader.Read leaves LogWebSocket.Read
  /// unchanged. Only Read and Write start on.
  /// </summary>
  private static BitVector32 bv32Details = new BitVector32();
  static LogTrmReader()
  {
    Open = false;
    Read = true;
    Write = true;

    Close = false;
    Create = false;
    Destroy = false;
  }

  public static bool Open
  {
    get => bv32Details[BitOpen];
    set => bv32Details[BitOpen] = value;
  }
  public static bool Read
  {
    get => bv32Details[BitRead];
    set => bv32Details[BitRead] = value;
  }
  public static bool Write
  {
    get => bv32Details[BitWrite];
    set => bv32Details[BitWrite] = value;
  }
  public static bool Close
  {
    get => bv32Details[BitClose];
    set => bv32Details[BitClose] = value;
  }
  public static bool Create
  {
    get => bv32Details[BitCreate];
    set => bv32Details[BitCreate] = value;
  }
  public static bool Destroy
  {
    get => bv32Details[BitDestroy];
    set => bv32Details[BitDestroy] = value;
  }
}
public class LogWebSocket : LogFlags
{
  private static BitVector32 bv32Details = new BitVector32();
  /// <summary>
  /// All four detail switches start on.
  /// </summary>
  static LogWebSocket()
  {
    Open = true;
    Read = true;
    Write = true;
    Close = true;
  }

  public static bool Open
  {
    get => bv32Details[BitOpen];
    set => bv32Details[BitOpen] = value;
  }
  public static bool Read
  {
    get => bv32Details[BitRead];
    set => bv32Details[BitRead] = value;
  }
  public static bool Write
  {
    get => bv32Details[BitWrite];
    set => bv32Details[BitWrite] = value;
  }
  public static bool Close
  {
    get => bv32Details[BitClose];
    set => bv32Details[BitClose] = value;
  }
}
//=============================================================
}
