/*
 * Carries the phone number of an incoming call as event data.
 */
using System;

namespace WindowsControlLibrary.Interfaces
{
    /// <summary>
    /// Zum Event versenden
    /// </summary>
    public class IncomingCallEventArgs : EventArgs
    {
        private readonly string nummer;

        public IncomingCallEventArgs( string Nummer )
        {
            // A null number throws, so Number never returns null.
            this.nummer = Nummer ?? throw new ArgumentNullException( "number" );
        }

        public string Number
        {
            get { return this.nummer; }
        }
    }
}
