/*
 * Custom exception type whose three constructors pass their arguments unchanged to
 * System.Exception.
 */
using System;

namespace Daten.Basis.IPC {
    public class PipeDoesntRespondException : Exception {
        public PipeDoesntRespondException() {
        }

        public PipeDoesntRespondException(string message) : base(message) {
        }

        /// <summary>
        /// The wrapped exception becomes InnerException, keeping the original cause and its stack
        /// trace.
        /// </summary>
        public PipeDoesntRespondException(string message, Exception innerException) : base(message, innerException) {
        }
    }
}
