/*
 * Event data holding a read-only business partner and a writable contact object and contact ID.
 */
using System;

namespace WaWi.Geschäftspartner.Ansprechpartner
{
    public class AnspVorauswahlEventArgs : EventArgs
    {
        public readonly Geschäftspartner Firma;
        public Ansprechpartner AnsprechPartner;
        public int AnspID;

        public AnspVorauswahlEventArgs(Geschäftspartner Firma)
        {
            this.Firma = Firma;
        }
    }
}
