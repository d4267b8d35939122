/*
 * Describes a database's tables and views and moves that description between three places: a live
 * database (Baue), a compressed update file (SpeicherStream writes it, LadeStream reads it back
 * through BinaryFormatter), and name-keyed sorted lists used for lookups. Only the arrays are
 * serialized, so every load ends in PostDeserialisiere, which rebuilds the lookup lists. Old file
 * formats are read by adding surrogates chosen from the tag/version bytes in the file header.
 * Separate static helpers handle reference-table content: they read a JSON template, read the
 * matching rows, emit a marked-up JSON script, and merge multilingual values into the
 * "urlaubsarten" table.
 */
using Daten;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using Tools;

namespace UpdateLibrary
{
    /// <summary>
    /// BinaryFormatter writes only the public arrays. The NonSerialized lookup lists and vers_ht
    /// are not written, and the static master is not part of an instance, so after deserializing
    /// they must be rebuilt by PostDeserialisiere.
    /// </summary>
    [Serializable()]
    public class DatabankDef
    {
        /// <summary>
        /// function definition array
        /// </summary>
        public FunktionDef[] funkDef = null;

        /// <summary>
        /// procedure definition array
        /// </summary>
        public ProzedurDef[] procDef = null;

        /// <summary>
        /// table definition array
        /// </summary>
        public TabellenDef[] tblDef = null;

        /// <summary>
        /// view definition array
        /// </summary>
        public ViewDef[] viewDef = null;

        [NonSerialized()]
        public SortedList<string, FunktionDef> sl_funcDef;

        [NonSerialized()]
        public SortedList<string, ProzedurDef> sl_procDef;

        /// <summary>
        /// Lookup by table name using StringIComparer. SortedList.Add throws on a duplicate key, so
        /// two tables whose names compare equal stop Baue or PostDeserialisiere with an
        /// ArgumentException.
        /// </summary>
        [NonSerialized()]
        public SortedList<string, TabellenDef> sl_tblDef;

        [NonSerialized()]
        public SortedList<string, ViewDef> sl_viewDef;

        /// <summary>
        /// Tag-to-version map for the file being loaded, filled by Toolz.VorbereiteStream from the
        /// header. Keys are the tag bytes cast to char.
        /// </summary>
        [NonSerialized()]
        private Dictionary<char, byte> vers_ht;

        /// <summary>
        /// Static and shared by all instances; set by Django to a sample reference-table entry.
        /// </summary>
        public static strukkyL1 master;


        #region Datenbankskript-Konstruktion [ Baue() ]
        /// <summary>
        /// Builds the definitions from the live database. _SQL must return the object name in
        /// column 0; with exactly two columns, column 1 is the type. Names starting "v_" or "view_"
        /// are treated as views even when reported as tables. Example: rows (kunden, BASE TABLE),
        /// (v_summe, BASE TABLE), (sicht, VIEW) give tblDef = [kunden] and viewDef = [sicht,
        /// v_summe].
        /// </summary>
        public void Baue(IProgressDialog ProgressLevel, DbConnection DBC, string _SQL)
        {
            IList Tabelle = null, View = null;

            int N;
            List<string> liTable = new List<string>();
            List<string> liView = new List<string>();
            // The reader is read to the end and disposed before any TabellenDef or ViewDef is
            // built, so those constructors can use DBC again.
            using (DataReaderEx Reader = DBC.getResultReaderEx(_SQL))
            {
                int noColumns = Reader.FieldCount;
                while (Reader.Read())
                {
                    // Any type other than "BASE TABLE" or "VIEW" (for example a system view) is
                    // dropped when the type column is present.
                    if (noColumns == 2)
                    {
                        if (Reader.GetString(1) == "BASE TABLE")
                            liTable.Add(Reader.GetString(0));
                        else if (Reader.GetString(1) == "VIEW")
                            liView.Add(Reader.GetString(0));
                    }
                    else
                    {
                        // Without a type column every row counts as a table; only the name
                        // prefixes below can still turn one into a view.
                        liTable.Add(Reader.GetString(0));
                    }
                }
            }

            Tabelle = liTable;
            View = liView;

            // Arrays are sized by the query result. The prefix check below may later shrink tblDef
            // and grow viewDef.
            sl_tblDef = new SortedList<string, TabellenDef>(Tabelle.Count, new StringIComparer<string>());
            tblDef = new TabellenDef[Tabelle.Count];

            if (View == null)
            {
                sl_viewDef = new SortedList<string, ViewDef>(0, new StringIComparer<string>());
                viewDef = new ViewDef[0];
            }
            else
            {
                sl_viewDef = new SortedList<string, ViewDef>(View.Count, new StringIComparer<string>());
                viewDef = new ViewDef[View.Count];
            }

            N = tblDef.Length;
            if(viewDef != null)
                N += viewDef.Length;

            // The total is taken before prefixed names move from Tabelle to View, so it already
            // counts every object exactly once.
            using (IProgressIncrement Incr = ProgressLevel.UseIncrement(Tabelle.Count + (View != null ? View.Count : 0),
                "Objekte", "werden analysiert"))
            {
                N = 0;
                int z = 0;
                foreach (string _tblName in Tabelle)
                {
                    Incr.BeginIncrement(_tblName);
                    // A prefixed table name is appended to View and gets no slot in tblDef. N only
                    // advances for real tables, so tables fill tblDef[0..N-1] without gaps.
                    if (_tblName.StartsWith("v_") || _tblName.StartsWith("view_"))
                    {
                        z++;
                        if (View == null)
                            View = new ArrayList();
                        View.Add(_tblName);
                    }
                    else
                    {
                        tblDef[N] = new TabellenDef(DBC, _tblName);
                        sl_tblDef.Add(tblDef[N].Name, tblDef[N]);
                        ++N;
                    }
                }
                // z prefixed names left z empty slots at the end of tblDef. Copying the first
                // Length - z entries drops exactly those nulls.
                if (z > 0)
                {
                    int tblSize = tblDef.Length - z;
                    TabellenDef[] tblNeu = new TabellenDef[tblSize];

                    Array.Copy(tblDef, tblNeu, tblSize);
                    tblDef = tblNeu;
                }
                // Views were added from the table list, so viewDef and sl_viewDef are allocated
                // again with the larger count before being filled.
                if(View != null && viewDef.Length != View.Count)
                {
                    if(View != null && View.Count > 0)
                    {
                        viewDef = new ViewDef[View.Count];
                        sl_viewDef = new SortedList<string, ViewDef>(View.Count, new StringIComparer<string>());
                    }
                }
                if (viewDef.Length != 0)
                {
                    N = 0;
                    foreach (string _ViewName in View)
                    {
                        Incr.BeginIncrement(_ViewName);
                        viewDef[N] = new ViewDef(DBC, _ViewName);
                        sl_viewDef.Add(viewDef[N].Name, viewDef[N]);
                        ++N;
                    }
                }
            }
        }
        #endregion Datenbankskript-Konstruktion [ Baue() ]

        

        #region Stream-Ladevorgang
        /// <summary>
        /// Loads the definitions from the update file for Version/Appendix. Returns 1 when there is
        /// no file or it is empty, and 0 after a successful load. Any exception is traced and
        /// rethrown. On success tblDef (and viewDef when the file holds a whole DatabankDef) are
        /// replaced and the lookup lists are rebuilt.
        /// </summary>
        public int LadeStream(Version Version, string Appendix)
        {
            try
            {
                Stream DefaultStream = Toolz.VorbereiteStream(Toolz.LadeUpdateDatei(Version, Appendix, false),
                    out vers_ht);
                // The null check and the zero-length check both lead to the same result, 1, which
                // callers cannot tell apart.
                if (DefaultStream != null)
                {
                    if (DefaultStream.Length > 0L)
                    {
                        SurrogateSelector SurSel = new SurrogateSelector();
                        int noSur = 0;

                        char Tag_TabDef = (char)Tabellen_Tag;
                        char Tag_FeldDef = (char)Feld_Tag;
                        char Tag_DatamDef = (char)Datenbank_Tag;
                        byte AkVers;

                        #region Tabellendefinitionen
                        // If the tag is missing, TryGetValue leaves AkVers at 0, so the surrogate
                        // is created for version 0.
                        vers_ht.TryGetValue(Tag_TabDef, out AkVers);
                        if (!vers_ht.ContainsKey(Tag_TabDef) || AkVers != TabellenDef_Vers)
                        {
                            // TabellenDefinitionen besorchen:
                            TabellenDef_Sur TD_Sur = new TabellenDef_Sur(AkVers);
                            SurSel.AddSurrogate(typeof(TabellenDef), new StreamingContext(StreamingContextStates.All), TD_Sur);
                            ++noSur;
                        }
                        #endregion Tabellendefinitionen

                        #region Felddefinitionen
                        // Field definitions get a surrogate when their tag is missing or its
                        // version differs from FeldDef_Vers. Unlike the table surrogate, this one
                        // receives no version.
                        if (!vers_ht.ContainsKey(Tag_FeldDef) || vers_ht[Tag_FeldDef] != FeldDef_Vers)
                        {
                            // Felddefinitionen besorchen:
                            FeldDef_Surrogate FD_Sur = new FeldDef_Surrogate();
                            SurSel.AddSurrogate(typeof(FeldDef), new StreamingContext(StreamingContextStates.All), FD_Sur);
                            ++noSur;
                        }
                        #endregion Felddefinitionen

                        #region Datenbankdefinition
                        // With a Datenbank tag the stream holds a whole serialized DatabankDef.
                        // Without one it holds only a TabellenDef array, and the else branch reads
                        // that.
                        if (vers_ht.ContainsKey(Tag_DatamDef))
                        {
                            IFormatter formatter = new BinaryFormatter();

                            AkVers = vers_ht[Tag_DatamDef];
                            if (AkVers != DatenbankDef_Vers)
                            {
                                // Only version 0 has a conversion. Any other version that differs
                                // from DatenbankDef_Vers throws ArgumentOutOfRangeException, which
                                // is traced and rethrown.
                                if (AkVers == 0)
                                {
                                    // DatenbankDef von Version 0 in Version 1:
                                    DatenbankDef_Surrogate_V0 DD_Sur = new DatenbankDef_Surrogate_V0();
                                    SurSel.AddSurrogate(typeof(DatabankDef), new StreamingContext(StreamingContextStates.All), DD_Sur);
                                    ++noSur;
                                }
                                else
                                {
                                    throw new ArgumentOutOfRangeException();
                                }
                            }

                            if (noSur > 0)
                            {
                                // SurrogateSelector Installieren:
                                formatter.SurrogateSelector = SurSel;
                            }

                            // Load Datenbankdefinition:
                            DatabankDef DD = (DatabankDef)formatter.Deserialize(DefaultStream);
                            // Only tblDef and viewDef are taken from the loaded object; funkDef
                            // and procDef of this instance stay as they were.
                            this.tblDef = DD.tblDef;
                            this.viewDef = DD.viewDef;
                        }
                        else
                        {
                            // Table-array format: viewDef is not touched, so views already held by
                            // this instance remain.
                            IFormatter formatter = new BinaryFormatter();
                            if (noSur > 0)
                            {
                                // SurrogateSelector Installieren:
                                formatter.SurrogateSelector = SurSel;
                            }

                            // Load Tabellendefinitionen:
                            TabellenDef[] TD = (TabellenDef[])formatter.Deserialize(DefaultStream);
                            this.tblDef = TD;
                        }
                        #endregion Datenbankdefinition
                        // Must run after the arrays are assigned, because it builds sl_tblDef and
                        // sl_viewDef from them.
                        PostDeserialisiere();
                        return 0;   // No Error
                    }
                    else
                    {
                        // No Datafile or no Data:
                        return 1;
                    }
                }
                else
                {
                    // No Datafile or no Data:
                    return 1;
                }
            }   // try
            catch (Exception e)
            {
                // The message goes to trace output, and the rethrow keeps the original stack trace
                // for the caller.
                System.Diagnostics.Trace.WriteLine(e.Message, "LoadStream");
                throw;
            }
        }


        /// <summary>
        /// Rebuilds the NonSerialized lookup lists from the arrays. A null array leaves an empty
        /// list rather than null, so callers can always query the lists.
        /// </summary>
        private void PostDeserialisiere()
        {
            if (tblDef == null)
            {
                sl_tblDef = new SortedList<string, TabellenDef>(new StringIComparer<string>());
            }
            else
            {
                sl_tblDef = new SortedList<string, TabellenDef>(tblDef.Length, new StringIComparer<string>());
                foreach (TabellenDef t in tblDef)
                {
                    // Each TabellenDef finishes its own post-deserialization before it is indexed.
                    // A duplicate name makes Add throw part-way through, leaving sl_tblDef partly
                    // filled.
                    t.PostDeserialisiere();
                    sl_tblDef.Add(t.Name, t);
                }
            }
            // For a null viewDef the empty list is created without StringIComparer, and the method
            // returns early.
            if(viewDef == null)
            {
                sl_viewDef = new SortedList<string, ViewDef>();
                return;
            }

            sl_viewDef = new SortedList<string, ViewDef>(viewDef.Length, new StringIComparer<string>());
            foreach (ViewDef v in viewDef)
                sl_viewDef.Add(v.Name, v);
        }
        #endregion Stream-Ladevorgang

        #region Stream-Speichervorgang
        /// <summary>
        /// Writes this instance to the update file for Version/Appendix. Returns true on success;
        /// any exception is traced and rethrown. The header holds one tag byte and one version byte
        /// for each of five kinds. LadeStream looks up the Datenbank, Tabellen and Feld entries in
        /// the map filled by Toolz.VorbereiteStream.
        /// </summary>
        public bool SpeicherStream(Version Version, string Appendix)
        {
            MemoryStream mst_Out = new MemoryStream();
            try
            {
                // Speicher das Stream:
                // Header:
                Toolz.SchreibeMagischenKopf(ref mst_Out);

                // Tag-Block (Lesereihenfolge): 1. Block: DatenbankDef 2. Block: TabellenDef 3. Block FeldDef
                mst_Out.WriteByte(Datenbank_Tag); mst_Out.WriteByte(DatenbankDef_Vers);
                // Each tag is followed directly by its version byte. Changing a *_Vers constant
                // changes what LadeStream compares against when it reads files written earlier.
                mst_Out.WriteByte(Tabellen_Tag); mst_Out.WriteByte(TabellenDef_Vers);
                mst_Out.WriteByte(Feld_Tag); mst_Out.WriteByte(FeldDef_Vers);
                mst_Out.WriteByte(Schlüssel_Tag); mst_Out.WriteByte(SchlüsselDef_Vers);
                mst_Out.WriteByte(Bedingung_Tag); mst_Out.WriteByte(BedingungDef_Vers);

                // HeaderVers:
                Toolz.SchreibeKopfGröße(ref mst_Out);

                // The finished header is kept as bytes, and the variable then gets a fresh stream,
                // so the serialized body starts at position 0 and contains no header bytes.
                byte[] Header_b = mst_Out.ToArray();

                mst_Out = new MemoryStream();
                IFormatter formatter = new BinaryFormatter();
                // Serializes the whole object. Because a Datenbank tag was written, LadeStream
                // reads it back as a DatabankDef and not as a TabellenDef array.
                formatter.Serialize(mst_Out, this);

                // Passes header and body separately to Toolz.Komprimiere. The target is obtained
                // with the third argument true, whereas LadeStream uses false.
                Toolz.Komprimiere(mst_Out, Header_b, Toolz.LadeUpdateDatei(Version, Appendix, true));
                mst_Out.Close();
                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message, "SaveStream");
                throw;
            }
        }
        #endregion Stream-Speichervorgang

        #region strukky-Referenztabellen

        /// <summary>
        /// Builds one strukkyL1 per template and update field from rows of the reference database.
        /// Each holds the referenced, auxiliary and update values of every row whose reference
        /// fields are not all empty. Nullable template settings are read with .Value, so templates
        /// must come with defaults filled in, as Lese_Template_strukky does. DBClient is not used
        /// here. Any exception gives null.
        /// </summary>
        public static string Builder_strukky(
            DbConnection DBRef,
            DbConnection DBClient,
            strukkyL1_Tmpl[] Tmpls
            )
        {
            var liL1 = new List<strukkyL1>();

            try
            {
                foreach (var t in Tmpls)
                {
                    foreach (string updFelder in t.updFelder)
                    {
                        // The SortedList removes duplicate column names across the update,
                        // unique-key, reference and aux fields. Keys come out in sorted order, not
                        // in the order they were added.
                        var SLFelder = new SortedList<string, object> { { updFelder, null } };

                        foreach (string uS in t.uniSchlüssel)
                        {
                            if (!SLFelder.ContainsKey(uS))
                                SLFelder.Add(uS, null);
                        }

                        foreach (string rF in t.refFelder)
                        {
                            if (!SLFelder.ContainsKey(rF))
                                SLFelder.Add(rF, null);
                        }

                        foreach (string aF in t.auxFelder)
                        {
                            if (!SLFelder.ContainsKey(aF))
                                SLFelder.Add(aF, null);
                        }

                        // The code removes the first and last character of the Tuple2String result
                        // and turns single quotes into backticks, then uses it as the column list.
                        // A result of four characters or fewer falls back to SELECT *.
                        string AbfrageFelder = DbTools.Tuple2String(SLFelder.Keys);
                        string AbfrageFelder2 = "*";
                        if (AbfrageFelder.Length > 4)
                        {
                            AbfrageFelder = AbfrageFelder.Substring(1, AbfrageFelder.Length - 2).Replace('\'', '`');
                            AbfrageFelder2 = AbfrageFelder;
                        }

                        // The table name from the template is concatenated directly into the SQL.
                        var zdt = new ZephirDataTable(DBRef, "SELECT " + AbfrageFelder2 +
                            " FROM " + t.tabellenname);

                        var liL1_itm = new strukkyL1();
                        liL1.Add(liL1_itm);

                        foreach (string ref_Feld in t.refFelder) liL1_itm.refFelder.Add(ref_Feld);
                        liL1_itm.updFelde = updFelder;
                        liL1_itm.tabellenname = t.tabellenname;
                        liL1_itm.uniSchlüssel.AddRange(t.uniSchlüssel);
                        liL1_itm.auxFelder.AddRange(t.auxFelder);
                        // The update field is removed from the aux list, so later aux indexes
                        // refer to this reduced list and not to the template's auxFelder.
                        liL1_itm.auxFelder.Remove(liL1_itm.updFelde);
                        // Throws InvalidOperationException, caught below as null, if the template
                        // still has no value here.
                        liL1_itm.autoInc = t.autoInc.Value;
                        liL1_itm.neueZeilen = t.neueZeilen.Value;
                        liL1_itm.strCmp = t.strCmp.Value;

                        zdt.First();
                        while (!zdt.EOF)
                        {
                            var new_strL2 = new strukkyL2();

                            strukkyL2_Tmpl old_strL2 = t.strL2;
                            new_strL2.überschreiben = old_strL2.überschreiben.Value;

                            string JSON = "";

                            foreach (string ref_Feld in t.refFelder)
                            {
                                // Each reference column is read as German text through ZJson; null
                                // becomes "".
                                string refString = (new ZJson(IsoCode.GER, zdt.GetString(ref_Feld)).GetString()) ?? "";
                                new_strL2.refWerte.Add(refString);
                                JSON += refString;
                            }

                            // JSON is only the concatenation of the reference values. A row is
                            // kept only if at least one of them is non-empty.
                            if (JSON != "")
                            {
                                for (int j = 0; j < liL1_itm.auxFelder.Count; j++)
                                {
                                    // The template's auxValues fill positions first, by index;
                                    // positions beyond them take the row's own column value.
                                    // Example: with three aux fields and auxValues ["@AI@"],
                                    // position 0 is "@AI@" and positions 1 and 2 come from the
                                    // row.
                                    new_strL2.auxWerte.Add((j < old_strL2.auxValues.Count) ? old_strL2.auxValues[j] :
                                        zdt.GetString(liL1_itm.auxFelder[j]));
                                }

                                new_strL2.updWert = zdt.GetString(updFelder);

                                liL1_itm.strL2.Add(new_strL2);
                            }


                            zdt.Next();
                        }
                    }

                }

                string test1 = ZJson.SerializeObject(liL1, true);

                int i = liL1.Count;
                // Output shape: "$JSON_BEGIN$", then each item as unindented JSON separated by
                // "$JSON_NEXT$", with "$JSON_END$" after the last. For two items this gives BEGIN,
                // json1, NEXT, json2, END. With no items only the BEGIN line is returned.
                var rS = new StringBuilder("$JSON_BEGIN$\r\n");

                foreach (var L1 in liL1)
                {
                    string jsnOut = ZJson.SerializeObject(L1, false);
                    rS.Append(jsnOut).Append((--i > 0) ? "\r\n$JSON_NEXT$\r\n" : "\r\n$JSON_END$");
                }

                return rS.ToString();
            }
            catch (Exception ex)
            {
                // Errors are only traced; the caller must handle a null result.
                System.Diagnostics.Trace.WriteLine(ex.Message, "DatabaseDef::Read_Template_strukky");
                return null;
            }
        }

        /// <summary>
        /// 
        /// http://www.newtonsoft.com/json/help/html/Samples.htm
        /// </summary>
        public static strukky[] Django()
        {
            // Parses s_json into strukky entries and returns them. It also stores a hand-built
            // strukkyL1 for "urlaubsarten" in master. Any exception is swallowed and null is
            // returned.
            try
            {
                var s = ZJson.DeserializeObject<strukky[]>(s_json);

                // The sample mirrors the template layout: the update field aArt is also the
                // reference field, and UArtID is the auto-increment unique key.
                strukkyL1 l1 = new strukkyL1
                {
                    tabellenname = "urlaubsarten",
                    updFelde = "aArt"
                };
                l1.refFelder = new List<string>
                {
                    "aArt"
                };
                l1.strL2 = new List<strukkyL2>();
                l1.auxFelder = new List<string>
                {
                    "UArtID",
                    "bAbgezogen",
                    "bBezahlt",
                    "aBeschreibung"
                };
                l1.autoInc = true;
                l1.uniSchlüssel = new List<string>
                {
                    "UArtID"
                };

                var l2 = new strukkyL2();
                l2.updWert = "{\"ger\":\"Jahresurlaub\",\"eng\":\"Annual holiday\",\"esp\":\"Vacaciones anuales\",\"fre\":\"Congés annuels\"}";
                l2.refWerte = new List<string>
                {
                    "Jahresurlaub"
                };
                // The aux values line up with auxFelder by position. "@AI@" sits in the UArtID
                // position, which is the marker Lese_Template_strukky requires when autoInc is
                // true.
                l2.auxWerte = new List<string>
                {
                    "@AI@" , "1" , "1", "{}"
                };
                l2.überschreiben = true;
                l1.strL2.Add(l2);

                l2 = new strukkyL2();
                l2.updWert = "{\"ger\":\"Sonderurlaub\",\"eng\":\"Special leave\",\"esp\":\"Licencia especial\",\"fre\":\"Un congé spécial\"}";
                l2.refWerte = new List<string>
                {
                    "Sonderurlaub"
                };
                l2.auxWerte = new List<string>
                {
                    "@AI@" , "0" , "1", "{}"
                };
                l2.überschreiben = true;
                l1.strL2.Add(l2);

                // Zuweisen:
                DatabankDef.master = l1;

                var test1 = ZJson.SerializeObject(l1, true);
                var test2 = ZJson.SerializeObject(l1, false);
                var test3 = ZJson.Reformat_NoIndented(test1);
                var test4 = ZJson.Reformat_Indented(test1);

                return s;
            }
            catch
            {

            }

            return null;
        }

        /// <summary>
        /// A = Altwert (Primärschlüssel u.a.)
        /// B = Neuwert
        /// </summary>
        /// <param name="ErstelleNeu">
        /// true: erstelle das Feld, wenn es nicht in A vorhanden ist
        /// (*.fields bzw. *.value_se_i18n_fields)
        /// </param>
        public static void JSON_Mixer(strukky A, strukky B, bool ErstelleNeu)
        {

        }

        static public class strukky_Version
        {
            static public string DocVersion = "";
            static public string ZpAvVersion = "";
        }

        public class strukkyL1_Tmpl
        {
            public strukkyL2_Tmpl strL2 = null;
            public StringComparison? strCmp = null;
            public List<string> auxFelder = null;
            public List<string> refFelder = null;
            public List<string> uniSchlüssel = null;
            public List<string> updFelder = null;

            public bool? autoInc = null;
            public bool? neueZeilen = null;
            public string tabellenname = null;
        }

        public class strukkyL2_Tmpl
        {
            public List<string> auxValues = null;
            public bool? überschreiben = null;
        }

        /// <summary>
        /// json-Format:
        /// {
        ///   tablename: "",
        ///   fieldname: "",
        /// }
        /// </summary>
        public struct strukky
        {
            public Dictionary<string, string> fields;
            public Dictionary<string, string> keys;
            public string fieldname;
            /// <summary>
            /// When true, Prepper replaces differing non-German translations in a matching row.
            /// When false, it only fills languages whose text is empty.
            /// </summary>
            public bool overwrite;
            /// <summary>
            /// Tabellenname
            /// </summary>
            public string tablename;
            // fieldvalue
            public string value;
        }

        /// <summary>
        /// Welche keys sollten vorhanden sein: tablename, fieldname, keys, value
        /// 
        /// {
        ///     "tablename": "",
        ///     "keys": {
        ///         "key1": "?", ...
        ///     },
        ///     "fieldname": "",
        ///     "overwrite": false|true,
        ///     "fields": {
        ///         "@field1@": "@NextAvailID" | ""
        ///     }
        /// }
        /// </summary>
        private static string s_json = "[ { \"tablename\": \"urlaubsarten\", \"keys\": { \"aArt\": \"Sonderurlaub\" }, \"fieldname\": \"aArt\", \"value\": \"{\\\"ger\\\":\\\"Jahresurlaub\\\",\\\"eng\\\":\\\"Annual holiday\\\",\\\"esp\\\":\\\"Vacaciones anuales\\\",\\\"fre\\\":\\\"Congés annuels\\\"}\",  \"fields\": { \"@UArtID@\":\"@NextAvailID@\", \"@bAbgezogen@\": 0, \"@bBezahlt@\": 0, \"@aBeschreibung@\": \"{}\" }, \"overwrite\": true }, { \"tablename\": \"urlaubsarten\", \"fieldname\": \"aArt\",  \"keys\": { \"aArt\": \"Sonderurlaub\" }, \"value\": \"{\\\"ger\\\":\\\"Sonderurlaub\\\",\\\"eng\\\":\\\"Special leave\\\",\\\"esp\\\":\\\"Licencia especial\\\",\\\"fre\\\":\\\"Un congé spécial\\\"}\", \"overwrite\": false }]";

        /// <summary>
        /// 
        /// Read-Parsed JSON-Format:
        /// --> { "tablename": "", "updfelder": [], "reffelder": [],  "uniPK": [], "autoInc": false, "ovwrite":false, "neuzeilen" : false, "auxF" : []
        /// 
        /// Felder erstellen
        /// 
        /// </summary>
        public static strukkyL1_Tmpl[] Lese_Template_strukky(string Pfad)
        {
            // Reads the template array (Encoding.Default), takes the first "@defaultvalues@" entry
            // as defaults, removes it, and fills every missing setting from it, falling back to
            // fixed values. Missing data and wrong ID markers are reported through VerweisManager;
            // those entries are still returned. Any exception gives null.
            try
            {
                var raw_deserialize = ZJson.DeserializeObject<strukkyL1_Tmpl[]>(File.ReadAllText(Pfad, Encoding.Default));
                var l1 = new List<strukkyL1_Tmpl>(raw_deserialize);

                int l1r = 0;
                strukkyL1_Tmpl Defaults = null;

                foreach (var xx in l1)
                {
                    // Only the first defaults entry is used, and l1r stops at its index for the
                    // RemoveAt below.
                    if (xx.tabellenname == "@defaultvalues@")
                    {
                        if (xx.strL2.auxValues.Count > 0)
                        {
                            int idx;
                            // The version values are looked up by the position of their marker
                            // name in auxFelder, then read from auxValues at that index.
                            idx = xx.auxFelder.IndexOf("@DocVersion@");
                            if (idx > -1)
                                strukky_Version.DocVersion = xx.strL2.auxValues[idx];

                            idx = xx.auxFelder.IndexOf("@FENVITO_Version@");
                            if (idx > -1)
                                strukky_Version.ZpAvVersion = xx.strL2.auxValues[idx];
                        }

                        Defaults = xx;
                        break;
                    }

                    ++l1r;
                }
                if (strukky_Version.DocVersion == "")
                    VerweisManager.SendMessage("@defaultvalues@.DocVersion fehlt.");
                if (strukky_Version.ZpAvVersion == "")
                    VerweisManager.SendMessage("@defaultvalues@.ZpAvVersion fehlt.");

                if (Defaults == null)
                    VerweisManager.SendMessage("Die Default-Werte fehlen.");

                // If no defaults entry exists, l1r equals the list count, RemoveAt throws, and the
                // catch returns null.
                l1.RemoveAt(l1r);

                // AutoInc
                foreach (var x in l1)
                {
                    // Defaults:
                    if (!x.autoInc.HasValue)
                        x.autoInc = Defaults.autoInc.HasValue ? Defaults.autoInc : true;

                    if (!x.neueZeilen.HasValue)
                        x.neueZeilen = Defaults.neueZeilen.HasValue ? Defaults.neueZeilen : true;

                    if (!x.strCmp.HasValue)
                        x.strCmp = Defaults.strCmp.HasValue ? Defaults.strCmp : StringComparison.OrdinalIgnoreCase;

                    if (!x.strL2.überschreiben.HasValue)
                        x.strL2.überschreiben = Defaults.strL2.überschreiben.HasValue ? 
                            Defaults.strL2.überschreiben : 
                            true;

                    // An auto-increment entry must carry "@AI@" among its aux values; otherwise it
                    // must carry "@NextAvailID@". A violation only sends a message.
                    if (x.autoInc.Value)
                    {
                        // Nun: absichern: AutoInc muss "@AI@" beinhalten!
                        if (!x.strL2.auxValues.Contains("@AI@"))
                            VerweisManager.SendMessage("tablename: " + x.tabellenname + " mit AutoInc und ohne @AI@.");
                    }
                    else
                    {
                        if (!x.strL2.auxValues.Contains("@NextAvailID@"))
                            VerweisManager.SendMessage("tablename: " + x.tabellenname + " ohne AutoInc und ohne @NextAvailID@.");
                    }

                }


                return l1.ToArray();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "DatabaseDef::Read_Template_strukky");
                return null;
            }
        }

        public static void Prepper(strukky A, strukky B)
        {
            if (dbConnB == null)
                dbConnB = DbConnection.Current;

            // The whole table is loaded with the two extra columns from a_cd and UArtID as key,
            // replacing any table from an earlier call.
            zdtB = new ZephirDataTable(dbConnB, "urlaubsarten", "SELECT * FROM urlaubsarten", a_cd,
                new string[] { "UArtID" });

            int iStatus = zdtB.GetOrdinal("-Status-");
            int iData = zdtB.GetOrdinal("-JSON-");

            IsoCode IC = IsoCode.GER;

            zdtB.First();
            while (!zdtB.EOF)
            {
                // The -JSON- column holds the parsed aArt value, so the comparisons below work on
                // ZJson objects instead of strings.
                zdtB[iData] = new ZJson(IC, zdtB.GetString("aArt"));
                zdtB.Next();
            }

            ZJson zJson_A = new ZJson(IC, A.value);
            string value_GPart = zJson_A.GetString(IC);
            int RpCounter = 0;
            // The pass repeats while the previous one moved at least one empty row to status 1.
            // Rows already at 1 are not counted again.
            do
            {
                bool wurdeGefunden = false;

                RpCounter = 0;

                zdtB.First();
                while (!zdtB.EOF)
                {
                    int iSt = zdtB.GetInt32(iStatus);

                    var zJson_B = zdtB.GetValue(iData) as ZJson;

                    // z.B. wenn value auf NULL gesetzt ist, dann ist die Zeile nicht vorhanden.
                    if (zJson_B.IsEmpty)
                    {
                        // A row with empty JSON counts as not present: it gets status 1 and is
                        // skipped.
                        zdtB[iStatus] = 1;
                        if (iSt != 1)
                            ++RpCounter;
                        zdtB.Next();
                        continue;
                    }

                    // Gibt es den GERMAN-Value = GÜLTIG,
                    // dann suche den Wert in den anderen Sprachen.
                    if (zJson_B.GetString(IC) == value_GPart)
                    {
                        // GERMAN-Value wurde gefunden / gleich
                        wurdeGefunden = true;

                        int Blanks = 0, Matches = 0;

                        foreach (IsoCode _IC in zJson_B.IsoCodeKeys)
                        {
                            ++Blanks;
                            // German is the match key, so it is counted as matching without
                            // comparing.
                            if (_IC == IsoCode.GER)
                            {
                                ++Matches;
                                continue;
                            }

                            string x1 = zJson_A.GetString(_IC);
                            string x2 = zJson_B.GetString(_IC);

                            if (x1 == x2)
                            {
                                ++Matches;
                            }
                            else if (String.IsNullOrEmpty(x2) || A.overwrite)
                            {
                                // Only the row's parsed JSON object changes here. Writing A.value
                                // to the column marks the row as changed.
                                zJson_B.SetString(_IC, x1);
                                zdtB[A.fieldname] = A.value; //  wegen OnFieldChange
                                zdtB[iStatus] = 3;

                                ++Matches;
                            }
                        }

                        zdtB[iStatus] = 1;
                    }

                    zdtB.Next();
                }

                // not found
                if (wurdeGefunden == false)
                {
                    // New rows get status 2. Each "@column@" key in A.fields fills that column;
                    // for example "@UArtID@":"@NextAvailID@" sets UArtID to the string "NULL".
                    zdtB.AddRow();
                    zdtB[iStatus] = 2;
                    zdtB[iData] = new ZJson(IC, A.value);
                    zdtB[A.fieldname] = A.value;

                    if (A.fields != null)
                    foreach (string key in A.fields.Keys)
                    {
                        // A key must be at least one character long, start with '@' and end with
                        // '@'. A single "@" also passes.
                        if (key.Length > 0 && key[0] == '@' && key[key.Length - 1] == '@')
                        {
                            string tmpVal = A.fields[key];
                            zdtB[key.Replace("@", "")] = (tmpVal == "@NextAvailID@") ? "NULL" : tmpVal;
                        }
                    }
                }
            }
            while (RpCounter > 0);

            // All changes from the passes are written in one call at the end.
            zdtB.Update();
        }

        /// <summary>
        /// Extra columns that are not in the table: -Status- holds the merge state, -JSON- holds
        /// the parsed aArt value.
        /// </summary>
        private static ColumnDescriptor[] a_cd = new ColumnDescriptor[] {
            new ColumnDescriptor("-Status-"),
            new ColumnDescriptor("-JSON-")
        };

        /// <summary>
        /// Falls back to DbConnection.Current on first use and then stays set for later calls.
        /// </summary>
        private static DbConnection dbConnB;
        private static ZephirDataTable zdtB;

        public static void Prepper2(strukkyL1 A)
        {
        }

        #endregion strukky-Referenztabellen

		#region Konstanten

        /// <summary>
        /// Current format versions written by SpeicherStream and compared by LadeStream. A file
        /// whose tag carries a different number goes through a surrogate, or throws in the
        /// DatenbankDef case, where only 0 can be converted.
        /// </summary>
        public const byte
            DatenbankDef_Vers = 1,
            TabellenDef_Vers = 1,
            FeldDef_Vers = 1,
            SchlüsselDef_Vers = 1,
            BedingungDef_Vers = 1,
            SequenzDef_Vers = 1;

        // u-Type:
        // u = unknown / TBD
        // n ( new ) wurde hinzugefügt
        // d ( deleted ) wurde gelöscht
        // m ( modified ) wurde modifiziert

        public const byte
            Magic1 = 0xC5,
            Magic2 = 0xDE,

            Header_Vers = 1,
            Header_Size = 4;

        /// <summary>
        /// Header tag bytes. LadeStream finds entries by these values cast to char, so each must
        /// stay unique and unchanged for files already written.
        /// </summary>
        public const byte
            Datenbank_Tag = 0x44,
            Aggregations_Tag = 0x41,
            Sequenz_Tag = 0x51,
            Domain_Tag = 0x4D,
            Operator_Tag = 0x4F,
            OperatorClass_Tag = 0x52,
            Funktion_Tag = 0x55,
            Konversion_Tag = 0x4E,
            FeldMap_Tag = 0x66,
            FRM_Tag = 0x6F,
            MSSQL_Tag = 0x6D,
            MySQL_Tag = 0x79,
            Oracle_Tag = 0x72,
            Postgres_Tag = 0x70,
            SCR_Tag = 0x73,
            TabellenMap_Tag = 0x74,
            Tabellen_Tag = 0x54,
            View_Tag = 0x56,
            GespeicherteProzedur_Tag = 0x50,
            Trigger_Tag = 0x47,
            Index_Tag = 0x49,
            Schlüssel_Tag = 0x4B,
            Feld_Tag = 0x46,
            Bedingung_Tag = 0x43,
            XBR_Tag = 0x62;

        public const byte
            FeldMap_Vers = 0x02,
            FRM_Vers = 0x02,
            FRM_Vers2 = 0x02,
            SCR_Vers = 0x01,
            TabellenMap_Vers = 0x02,
            XBR_Vers = 0x01;

        #endregion
    }
}
