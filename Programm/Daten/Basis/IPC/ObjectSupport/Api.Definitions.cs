/*
 * Builds an InvalidDataException whose message defaults to the status's long string and which
 * always carries that long string under the "KVP" data key.
 */
using System.Diagnostics.Tracing;
using System.IO;
using System.Net.WebSockets;

using Valnefen.Support;

namespace Daten.Basis.IPC.ObjectSupport
{
public static class Exceptions
{

public static InvalidDataException New_InvalidDataException(KVP status, string message = null)
{
  string msg = message ?? status.ToLongString();

  var ex = new InvalidDataException(msg);
  ex.Data["KVP"] = status.ToLongString();
  return ex;
}

}
}
