using System;

namespace DatabaseLibrary.Misc
{
    public delegate string TranslateDelegate(string Key, params object[] Variablen);
    public delegate string TranslateVarDelegate(string Key, params object[] Variablen);

    /// <summary>
    /// Übersetzung für Code ohne Verweis auf die Oberflächen-Sprachtools: Sprachtools trägt sich in seinem
    /// statischen Konstruktor hier ein; bis dahin wird der Schlüssel mit den Variablen formatiert zurückgegeben.
    /// </summary>
    public static class Sprachtools2
    {
        public static TranslateDelegate translateDelegate;
        public static TranslateVarDelegate translateVarDelegate;

        public static string Translate(string Key, params object[] Variablen)
        {
            if (translateDelegate != null) return translateDelegate(Key, Variablen);
            return Variablen == null || Variablen.Length == 0 ? Key : string.Format(Key, Variablen);
        }

        public static string TranslateVar(string Key, params object[] Variablen)
            => translateVarDelegate != null ? translateVarDelegate(Key, Variablen) : Translate(Key, Variablen);
    }
}
