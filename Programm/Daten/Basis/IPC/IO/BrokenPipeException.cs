/*
 * An exception whose Typus is NamedPipe_KVP.Status.BrokenPipe, so Status.InspectException maps it
 * to that status rather than to the generic Exception status.
 */
using System;

namespace Daten.Basis.IPC.IO
{
    public class BrokenPipeException : Exception, IPipeBaseException
    {
        public BrokenPipeException() : base() { }

        public BrokenPipeException(string message) : base(message) { }

        public BrokenPipeException(string message, Exception innerException)
            : base(message, innerException) {}
        public KVP Typus => NamedPipe_KVP.Status.BrokenPipe;
    }
}
