/*
 * Describes one JSON update block: strukkyL1 names the table, its key, reference, auxiliary and
 * update columns and options, and each strukkyL2 entry gives the values JSON_DbUpdate matches on
 * or inserts, with auxWerte lined up by index with auxFelder.
 */
using DatabaseLibrary.JSON;
using System;
using System.Collections.Generic;

namespace WindowsControlLibrary.Mandanten
{
    public class strukkyL1
    {
        public string tabellenname;

        public List<string> auxFelder = new List<string>();

        public List<string> refFelder = new List<string>();
        public List<string> uniSchlüssel = new List<string>(); // <-- uniSchlüssel ist die Liste, welche den Primary Key oder Unique Key identifizieren.

        public string updFelde;

        public List<strukkyL2> strL2 = new List<strukkyL2>();

        public bool autoInc = true;
        public bool neueZeilen = true;
        public StringComparison strCmp = StringComparison.OrdinalIgnoreCase;
    }

    public class strukkyL2
    {
        public List<string> auxWerte = new List<string>();
        public List<string> refWerte = new List<string>();
        public string updWert;
        public bool überschreiben = true;
    }
}
