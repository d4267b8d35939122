/*
 * Pairs a consistency error type with its message text, holding only data.
 */
using System;

namespace WaWi.Belege.Base
{
    public class KonsistenzFehler
    {
        public KonsistenzFehlerTyp Typ;
        public String Message;
    }
}
