using System;
using System.Diagnostics;

namespace Tools.Basis._Logging
{
    /// <summary>
    /// Ablaufprotokoll für Methoden (Eintritt, Austritt, Hinweis, Ausnahme) über Trace; jede Zeile beginnt
    /// mit dem "Fisch" des Aufrufers und trägt optional einen Zusatztext und eine Kennung (DogTag).
    /// </summary>
    public static class MethodHelper
    {
        private static void Schreibe(string art, string fish, string methodName, string aux, string dogTag)
        {
            string zeile = $"{fish}{art} {methodName}";
            if (!string.IsNullOrEmpty(dogTag)) zeile += $" [{dogTag}]";
            if (!string.IsNullOrEmpty(aux)) zeile += $" {aux}";
            Trace.WriteLine(zeile);
        }

        public static void Enter_Method(string methodName, string aux, string fish, string dogTag) => Schreibe(">>", fish, methodName, aux, dogTag);
        public static void Leave_Method(string methodName, string aux, string fish, string dogTag) => Schreibe("<<", fish, methodName, aux, dogTag);
        public static void Notify_Method(string methodName, string aux, string fish, string dogTag) => Schreibe("--", fish, methodName, aux, dogTag);

        public static void Catch_Method(string methodName, Exception exc, string fish, string dogTag, bool conti = false)
            => Catch_Method(methodName, exc, null, fish, dogTag, conti);

        /// <summary>Protokolliert die Ausnahme; ohne conti wird sie danach weitergeworfen.</summary>
        public static void Catch_Method(string methodName, Exception exc, string aux, string fish, string dogTag, bool conti)
        {
            Schreibe("!! " + exc?.GetType().Name + ": " + exc?.Message, fish, methodName, aux, dogTag);
            if (!conti && exc != null) throw exc;
        }
    }
}
