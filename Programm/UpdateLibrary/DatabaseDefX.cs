/*
 * Describes a database's tables and views, builds that description, saves it to a file and reads
 * it back, and also turns JSON templates into update data. Baue builds the table and view
 * definitions from a live connection. SpeicherStream writes them as a tagged version header plus a
 * compressed BinaryFormatter image. LadeStream reads such a file, picks serialization surrogates
 * from the header versions, and then PostDeserialisiere rebuilds the name lookups, which are never
 * serialized. Static helpers read templates (Lese_Template_strukky), turn them into a
 * marker-separated JSON update list (Builder_strukky), and merge one multi-language value into the
 * urlaubsarten table (Prepper). DatenbankDef_Surrogate_V0 loads version-0 images.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using Daten;
using WindowsControlLibrary;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;

namespace UpdateLibrary;

/// <summary>
/// Serializable for BinaryFormatter, which writes all instance fields except those marked
/// NonSerialized; those sorted lookups must be rebuilt after every load.
/// </summary>
[Serializable]
public class DatabaseDef
{
    public static class strukky_Version
    {
        public static string DocVersion = "";
        public static string ZpAvVersion = "";
    }

    public class strukkyL1_Tmpl
    {
        public strukkyL2_Tmpl strL2;
        public StringComparison? strCmp = null;
        public List<string> auxFelder;
        public List<string> refFelder;
        public List<string> uniSchlüssel;
        public List<string> updFelder;
        public bool? autoInc = null;
        public bool? neueZeilen = null;
        public string tabellenname;
    }

    /// <summary>
    /// Second-level template data: auxValues is matched by position to the aux fields, and a value
    /// given here wins over the database value in Builder_strukky.
    /// </summary>
    public class strukkyL2_Tmpl
    {
        public List<string> auxValues;
        public bool? überschreiben = null;
    }

    /// <summary>
    /// Shape of one entry in s_json and of the arguments to Prepper. value holds multi-language
    /// JSON text, and keys in fields wrapped in '@' name target columns.
    /// </summary>
    public struct strukky
    {
        public Dictionary<string, string> fields;
        public Dictionary<string, string> keys;
        public string fieldname;
        public bool overwrite;
        public string tablename;
        public string value;
    }

    /// <summary>
    /// Serialized arrays; the sl_ lists below index the same objects by name.
    /// </summary>
    public FunctionDef[] funcDef;

    /// <summary>
    ///     Procedure-Definition
    /// </summary>
    public ProcedureDef[] procDef;

    /// <summary>
    ///     Tabellen-Definition
    /// </summary>
    public TableDef[] tblDef;

    public ViewDef[] viewDef;

    /// <summary>
    ///     Sortierte Function-Def
    /// </summary>
    [NonSerialized] public SortedList<string, FunctionDef> sl_funcDef;

    /// <summary>
    ///     Sortionrte Procedure-Def
    /// </summary>
    [NonSerialized] public SortedList<string, ProcedureDef> sl_procDef;

    /// <summary>
    ///     Sortierte Tabellen-Def (auf den Namen bezogen)
    /// </summary>
    [NonSerialized] public SortedList<string, TableDef> sl_tblDef;

    [NonSerialized] public SortedList<string, ViewDef> sl_viewDef;

    /// <summary>
    /// Tag character to version byte, filled from the file header by Toolz.VorbereiteStream during
    /// LadeStream.
    /// </summary>
    [NonSerialized] private Dictionary<char, byte> vers_ht;

    /// <summary>
    /// Set by Django to a fixed urlaubsarten update definition.
    /// </summary>
    public static WindowsControlLibrary.Mandanten.strukkyL1 master;

    /// <summary>
    /// Extra in-memory columns that Prepper adds to its table: a per-row status code and the parsed
    /// multi-language value.
    /// </summary>
    private static readonly ColumnDescriptor[] a_cd =
    {
        new("-Status-"),
        new("-JSON-")
    };

    /// <summary>
    /// Tag bytes pair with the _Vers bytes in the file header. Their values are ASCII codes, so
    /// Database_Tag 68 is 'D', Table_Tag 84 is 'T' and Field_Tag 70 is 'F', the characters
    /// LadeStream looks up in vers_ht.
    /// </summary>
    public const byte Aggregate_Tag = 65;

    public const byte Constraint_Tag = 67;
    public const byte ConstraintDef_Vers = 1;

    public const byte Conversion_Tag = 78;

    public const byte Database_Tag = 68;
    public const byte DatabaseDef_Vers = 1;

    public const byte Domain_Tag = 77;

    public const byte Field_Tag = 70;
    public const byte FieldDef_Vers = 1;

    public const byte FieldMap_Tag = 102;

    public const byte FieldMap_Vers = 2;

    public const byte FRM_Tag = 111;

    public const byte FRM_Vers = 2;
    public const byte FRM_Vers2 = 2;

    public const byte Function_Tag = 85;

    public const byte Header_Size = 4;
    public const byte Header_Vers = 1;

    public const byte Index_Tag = 73;

    public const byte Key_Tag = 75;
    public const byte KeyDef_Vers = 1;

    public const byte Magic1 = 0xc5;
    public const byte Magic2 = 0xde;

    public const byte MSSQL_Tag = 109;

    public const byte MySQL_Tag = 121;

    public const byte Operator_Tag = 79;

    public const byte OperatorClass_Tag = 82;

    public const byte Oracle_Tag = 114;

    public const byte Postgres_Tag = 112;

    public const byte SCR_Tag = 115;
    public const byte SCR_Vers = 1;

    public const byte Sequence_Tag = 81;
    public const byte SequenceDef_Vers = 1;

    public const byte StoredProcedure_Tag = 80;

    public const byte Table_Tag = 84;
    public const byte TableDef_Vers = 1;

    public const byte TableMap_Tag = 116;
    public const byte TableMap_Vers = 2;

    public const byte Trigger_Tag = 71;

    public const byte View_Tag = 86;

    public const byte XBR_Tag = 98;
    public const byte XBR_Vers = 1;

    private static string s_json =
        "[ { \"tablename\": \"urlaubsarten\", \"keys\": { \"aArt\": \"Sonderurlaub\" }, \"fieldname\": \"aArt\", \"value\": \"{\\\"ger\\\":\\\"Jahresurlaub\\\",\\\"eng\\\":\\\"Annual holiday\\\",\\\"esp\\\":\\\"Vacaciones anuales\\\",\\\"fre\\\":\\\"Congés annuels\\\"}\",  \"fields\": { \"@UArtID@\":\"@NextAvailID@\", \"@bAbgezogen@\": 0, \"@bBezahlt@\": 0, \"@aBeschreibung@\": \"{}\" }, \"overwrite\": true }, { \"tablename\": \"urlaubsarten\", \"fieldname\": \"aArt\",  \"keys\": { \"aArt\": \"Sonderurlaub\" }, \"value\": \"{\\\"ger\\\":\\\"Sonderurlaub\\\",\\\"eng\\\":\\\"Special leave\\\",\\\"esp\\\":\\\"Licencia especial\\\",\\\"fre\\\":\\\"Un congé spécial\\\"}\", \"overwrite\": false }]";

    #region Methoden

    /// <summary>
    ///     Baut die Tabelleninformationen anhand der DB-Verbindung auf
    /// </summary>
    public void Baue(IProgressDialog ProgressLevel, DbConnection DBC, string _SQL)
    {
        // The reader yields either name and type columns or a single name column. With one column,
        // every name is treated as a base table.
        IList lsBASE = null, lsVIEW = null;
        int nrColumns = 0;

        // Ermittlung aller Tabellenobjekte, kategorisch nach BASE und VIEW
        var itemsBASE = new List<string>();
        var itemsVIEW = new List<string>();
        using (var dr = DBC.getResultReaderEx(_SQL))
        {
            nrColumns = dr.FieldCount;
            while (dr.Read())
                if (nrColumns == 2)
                {
                    if (dr.GetString(1) == "BASE TABLE")
                        itemsBASE.Add(dr.GetString(0));
                    else if (dr.GetString(1) == "VIEW")
                        itemsVIEW.Add(dr.GetString(0));
                }
                else
                {
                    itemsBASE.Add(dr.GetString(0));
                }
        }

        lsBASE = itemsBASE;
        lsVIEW = itemsVIEW;

        // Capacity is an upper bound, because names with a view prefix are moved to the view list
        // below and the array is trimmed afterwards.
        sl_tblDef = new SortedList<string, TableDef>(lsBASE.Count, new StringIComparer<string>());
        tblDef = new TableDef[lsBASE.Count];

        if (DBC.DbType == DB_TYPE.MS_SQL)
        {
            int nServerVers = DBC.ServerVers;
        }

        if (lsVIEW == null)
        {
            sl_viewDef = new SortedList<string, ViewDef>(0, new StringIComparer<string>());
            viewDef = new ViewDef[0];
        }
        else
        {
            sl_viewDef = new SortedList<string, ViewDef>(lsVIEW.Count, new StringIComparer<string>());
            viewDef = new ViewDef[lsVIEW.Count];
        }

        var nNrDefs = tblDef.Length;
        if (viewDef != null) nNrDefs += viewDef.Length;
        using (var inc = ProgressLevel.UseIncrement(lsBASE.Count + (lsVIEW != null ? lsVIEW.Count : 0), "Objekte", "werden analysiert", 0))
        {
            nNrDefs = 0;
            var lInserted = 0; // Anzahl der in Views umgemappten Tabellen
            foreach (string tbl in lsBASE)
            {
                inc.BeginIncrement(tbl);
                // Base tables named with a "v_" or "view_" prefix are handled as views. For
                // example, base tables a, v_x and b with view w give tblDef [a, b] and views [w,
                // v_x].
                if (tbl.StartsWith("v_") || tbl.StartsWith("view_"))
                {
                    lInserted++;
                    if (lsVIEW == null) lsVIEW = new ArrayList();
                    lsVIEW.Add(tbl); // in View ummappen
                }
                else
                {
                    // Filled densely from index 0, so skipped view-prefixed names leave free slots
                    // only at the end; the trim below relies on that.
                    tblDef[nNrDefs] = new TableDef(DBC, tbl);
                    // SortedList.Add throws on a duplicate name, which aborts the build.
                    sl_tblDef.Add(tblDef[nNrDefs].Name, tblDef[nNrDefs]);
                    nNrDefs++;
                }
            }

            if (lInserted > 0)
            {
                // Tables reduzieren
                var tblOrg = tblDef.Length - lInserted;
                var tablesDef = new TableDef[tblOrg];
                // Keeps the first tblOrg entries, which are exactly the ones filled. In the
                // example, 3 slots minus 1 moved name gives 2.
                Array.Copy(tblDef, tablesDef, tblOrg);
                tblDef = tablesDef;
            }

            // viewDef was sized before names were moved. In the example its length 1 is less than
            // 2, so both arrays are reallocated before they are filled.
            if (lsVIEW != null && viewDef.Length < lsVIEW.Count)
            {
                // evtl. entstandenen neue Views, eintragen
                viewDef = new ViewDef[lsVIEW.Count];
                sl_viewDef = new SortedList<string, ViewDef>(lsVIEW.Count, new StringIComparer<string>());
            }

            if (viewDef.Length != 0)
            {
                nNrDefs = 0;
                foreach (string view in lsVIEW)
                {
                    inc.BeginIncrement(view);
                    viewDef[nNrDefs] = new ViewDef(DBC, view);
                    sl_viewDef.Add(viewDef[nNrDefs].Name, viewDef[nNrDefs]);
                    nNrDefs++;
                }

                return;
            }
        }
    }

    /// <summary>
    ///     Liest aus der Datei, die im Modul erzeugt wurde und lädt die Tabellendefinition aus dem Stream
    /// </summary>
    /// <returns>
    ///     0 wenn erfolgreich, 1 wenn der Stream leer ist
    /// </returns>
    public int LadeStream(Version Version, string Appendix)
    {
        try
        {
            // VorbereiteStream also fills vers_ht from the header written by SpeicherStream.
            var stream = Toolz.VorbereiteStream(Toolz.LadeUpdateDatei(Version, Appendix, false), out vers_ht);
            if (stream != null && stream.Length > 0)
            {
                var selector = new SurrogateSelector();
                var nCntSelectors = 0;

                // HashTable mit den unterschiedlichen Versionierungen der Dateien, TAG = Version

                // TableDef.cs Versionierung
                var TableDef_Tag = 'T';
                // If the tag is missing, TryGetValue leaves the version at 0, so an older file
                // without a 'T' entry gets a TabellenDef_Sur for version 0.
                vers_ht.TryGetValue(TableDef_Tag, out var TableDef_Vers);
                // A surrogate is only needed when the stored version differs from the current
                // version 1. A matching file deserializes TableDef directly.
                if (!vers_ht.ContainsKey(TableDef_Tag) || 1 != TableDef_Vers)
                {
                    var vdfs = new TabellenDef_Sur(TableDef_Vers);
                    selector.AddSurrogate(typeof(TableDef), new StreamingContext(StreamingContextStates.All), vdfs);
                    nCntSelectors++;
                }

                // FieldDef.cs Versionierung
                var FieldDef_Tag = 'F';
                if (!vers_ht.ContainsKey(FieldDef_Tag) || 1 != vers_ht[FieldDef_Tag])
                {
                    var vdfs = new FeldDef_Surrogate();
                    selector.AddSurrogate(typeof(FieldDef), new StreamingContext(StreamingContextStates.All), vdfs);
                    nCntSelectors++;
                }

                // DatabaseDef.cs Versionierung
                var DatabaseDef_Tag = 'D';
                // A 'D' entry means the stream holds a whole DatabaseDef. Without it, the stream
                // holds only a TableDef array, and viewDef keeps whatever it held before the call.
                if (vers_ht.ContainsKey(DatabaseDef_Tag))
                {
                    IFormatter formatter = new BinaryFormatter();
                    var DatabaseDef_ht = vers_ht[DatabaseDef_Tag];
                    if (DatabaseDef_Vers != DatabaseDef_ht)
                    {
                        // Only version 0 has a surrogate. Any other version besides 1 throws, and
                        // the catch below traces it and rethrows.
                        if (DatabaseDef_ht == 0)
                        {
                            var vdfs = new DatenbankDef_Surrogate_V0();
                            selector.AddSurrogate(typeof(DatabaseDef), new StreamingContext(StreamingContextStates.All),
                                vdfs);
                            nCntSelectors++;
                        }
                        else
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                    }

                    // The selector is attached only when at least one surrogate was registered.
                    if (nCntSelectors > 0) formatter.SurrogateSelector = selector;
                    var dd = (DatabaseDef)formatter.Deserialize(stream);
                    // Only the two arrays are taken from the deserialized copy; this instance
                    // stays the one the caller holds.
                    tblDef = dd.tblDef;
                    viewDef = dd.viewDef;
                }
                else
                {
                    IFormatter formatter = new BinaryFormatter();
                    if (nCntSelectors > 0) formatter.SurrogateSelector = selector;
                    tblDef = (TableDef[])formatter.Deserialize(stream);
                }

                // Must run after every successful load, because the sorted lookups are
                // NonSerialized and would otherwise be null or stale.
                PostDeserialisiere();
                return 0;
            }

            // A null or zero-length stream is reported as 1 rather than thrown.
            return 1;
        }
        catch (Exception x)
        {
            // The message is traced and the original exception is rethrown to the caller.
            Trace.WriteLine(x.Message, "LoadStream");
            throw;
        }
    }

    /// <summary>
    /// Rebuilds sl_tblDef and sl_viewDef from the arrays and lets each TableDef restore its own
    /// non-serialized state. A null array yields an empty list, and a duplicate name throws from
    /// Add.
    /// </summary>
    private void PostDeserialisiere()
    {
        if (tblDef == null)
        {
            sl_tblDef = new SortedList<string, TableDef>(new StringIComparer<string>());
        }
        else
        {
            sl_tblDef = new SortedList<string, TableDef>(tblDef.Length, new StringIComparer<string>());
            foreach (var t in tblDef)
            {
                t.PostDeserialisiere();
                sl_tblDef.Add(t.Name, t);
            }
        }

        if (viewDef == null)
        {
            // Unlike the other lists, this empty list uses the default string comparer rather than
            // StringIComparer.
            sl_viewDef = new SortedList<string, ViewDef>();
        }
        else
        {
            sl_viewDef = new SortedList<string, ViewDef>(viewDef.Length, new StringIComparer<string>());
            foreach (var v in viewDef) sl_viewDef.Add(v.Name, v);
        }
    }

    /// <summary>
    ///     Speichern Verzeichnis-Datei
    /// </summary>
    public bool SpeicherStream(Version Version, string Appendix)
    {
        try
        {
            var ms = new MemoryStream();
            // The header is built in its own stream and handed separately to Komprimiere, followed
            // by one tag/version byte pair per part. LadeStream expects the 'D', 'T' and 'F'
            // entries written here.
            Toolz.SchreibeMagischenKopf(ref ms);
            // Schreibe Header der Datei in OutStream1
            ms.WriteByte(Database_Tag);
            ms.WriteByte(DatabaseDef_Vers);
            ms.WriteByte(Table_Tag);
            ms.WriteByte(TableDef_Vers);
            ms.WriteByte(Field_Tag);
            ms.WriteByte(FieldDef_Vers);
            ms.WriteByte(Key_Tag);
            ms.WriteByte(KeyDef_Vers);
            ms.WriteByte(Constraint_Tag);
            ms.WriteByte(ConstraintDef_Vers);
            // Called after all pairs are written, presumably recording the final header length.
            Toolz.SchreibeKopfGröße(ref ms);
            var headerMS = ms.ToArray();

            ms = new MemoryStream();
            IFormatter formatter = new BinaryFormatter();
            // Serializes this instance, including funcDef and procDef. The sl_ lists and vers_ht
            // are excluded by NonSerialized.
            formatter.Serialize(ms, this);
            // Compresses the serialized body together with the header into the update file
            // resolved for Version and Appendix.
            Toolz.Komprimiere(ms, headerMS, Toolz.LadeUpdateDatei(Version, Appendix, true));
            ms.Close();

            return true;
        }
        catch (Exception x)
        {
            Trace.WriteLine(x.Message, "SaveStream");
            throw;
        }
    }

    /// <summary>
    /// For each template and each of its update fields, reads the needed columns from DBRef and
    /// builds one strukkyL1 with one strukkyL2 per row. It returns the entries as JSON between
    /// $JSON_BEGIN$, $JSON_NEXT$ and $JSON_END$ markers, or null on any exception. DBClient is not
    /// read here.
    /// </summary>
    public static string Builder_strukky(DbConnection DBRef, DbConnection DBClient, strukkyL1_Tmpl[] Tmpls)
    {
        var updMaster = new List<WindowsControlLibrary.Mandanten.strukkyL1>();
        try
        {
            // Hauptteil
            foreach (var tmpl in Tmpls)
            foreach (var uMF in tmpl.updFelder)
            {
                // *****************************************
                // Aufbau & Zwischenspeicherung des Masters.
                // *****************************************

                // Sammeln der Serverfelder (Unique und Update und DisplayDaten)
                var updList = new SortedList<string, object>();
                updList.Add(uMF, null);
                foreach (var uS in tmpl.uniSchlüssel)
                    if (!updList.ContainsKey(uS))
                        updList.Add(uS, null);

                foreach (var rF in tmpl.refFelder)
                    if (!updList.ContainsKey(rF))
                        updList.Add(rF, null);

                foreach (var aF in tmpl.auxFelder)
                    if (!updList.ContainsKey(aF))
                        updList.Add(aF, null);

                var updLStr = DbTools.Tuple2String(updList.Keys);
                var updLSqlAllStr = "*";
                // The first and last characters are dropped and single quotes become backticks,
                // giving a MySQL-style column list. A result of 4 characters or fewer falls back
                // to "*".
                if (updLStr.Length > 4)
                {
                    updLStr = updLStr.Substring(1, updLStr.Length - 2).Replace('\'', '`');
                    updLSqlAllStr = updLStr;
                }

                var dt = new ZephirDataTable(DBRef,
                    "SELECT " + updLSqlAllStr + " FROM `" + tmpl.tabellenname.Replace("`", "``") + "`");

                var Structa = new strukkyL1();
                updMaster.Add(Structa);

                foreach (var i2 in tmpl.refFelder)
                    Structa.refFelder.Add(i2);

                Structa.updFelde = uMF;

                Structa.tabellenname = tmpl.tabellenname;
                Structa.uniSchlüssel.AddRange(tmpl.uniSchlüssel);
                Structa.auxFelder.AddRange(tmpl.auxFelder);
                // The update field is removed from the aux list so it is not written twice.
                // auxValues is still indexed against this reduced list.
                Structa.auxFelder.Remove(Structa.updFelde);
                // Value throws when the flag is null. Lese_Template_strukky fills these flags, so
                // templates should come from it; otherwise the catch returns null.
                Structa.autoInc = tmpl.autoInc.Value;
                Structa.neueZeilen = tmpl.neueZeilen.Value;
                Structa.strCmp = tmpl.strCmp.Value;

                dt.First();
                while (!dt.EOF)
                {
                    // Aufbau der l2-Struktur!
                    var Structb = new strukkyL2();

                    var strL2 = tmpl.strL2;

                    Structb.überschreiben = strL2.überschreiben.Value;
                    var amZW = "";
                    foreach (var refField in tmpl.refFelder)
                    {
                        // Reference values are read as their German text from the multi-language
                        // JSON, and a missing value becomes "".
                        var s = new ZJson(IsoCode.GER, dt.GetString(refField)).GetString();
                        var val = s ?? "";
                        Structb.refWerte.Add(val);
                        amZW += val;
                    }

                    // Alle reference NICHT NULL
                    if (amZW != "")
                    {
                        // A template value at the same position wins, and later positions come
                        // from the row. For example, aux fields [UArtID, bBezahlt] with auxValues
                        // ["@AI@"] give ["@AI@", the row's bBezahlt].
                        for (var iAux = 0; iAux < Structa.auxFelder.Count; iAux++)
                            Structb.auxWerte.Add(iAux < strL2.auxValues.Count
                                ? strL2.auxValues[iAux]
                                : dt.GetString(Structa.auxFelder[iAux]));

                        Structb.updWert = dt.GetString(uMF);

                        Structa.strL2.Add(Structb);
                    }

                    dt.Next();
                }
            }

            var sz = ZJson.SerializeObject(updMaster);

            var remaining = updMaster.Count;
            var sb = new StringBuilder("$JSON_BEGIN$\r\n");
            // Each entry is followed by $JSON_NEXT$, except the last, which is followed by
            // $JSON_END$. With no entries, only the begin marker is returned.
            foreach (var ue in updMaster)
            {
                var localIndentMaster = ZJson.SerializeObject(ue, false);
                sb.Append(localIndentMaster)
                    .Append(--remaining > 0 ? "\r\n$JSON_NEXT$\r\n" : "\r\n$JSON_END$");
            }

            return sb.ToString();
        }
        catch (Exception x)
        {
            Trace.WriteLine(x.Message, "DatabaseDef::Read_Template_strukky");
        }

        return null;
    }

    /// <summary>
    /// Deserializes the fixed s_json list and returns it. As a side effect it sets the static
    /// master to a hard-coded urlaubsarten definition with two rows. Any exception is swallowed and
    /// yields null.
    /// </summary>
    public static strukky[] Django()
    {
        try
        {
            var sss = ZJson.DeserializeObject<strukky[]>(s_json);

            var m = new WindowsControlLibrary.Mandanten.strukkyL1();
            m.tabellenname = "urlaubsarten";
            m.updFelde = "aArt";
            m.refFelder = new List<string> { "aArt" };
            m.strL2 = new List<WindowsControlLibrary.Mandanten.strukkyL2>();
            m.auxFelder = new List<string> { "UArtID", "bAbgezogen", "bBezahlt", "aBeschreibung" };
            m.autoInc = true;
            m.uniSchlüssel = new List<string> { "UArtID" };
            var m_l2 = new WindowsControlLibrary.Mandanten.strukkyL2();
            m_l2.updWert =
                "{\"ger\":\"Jahresurlaub\",\"eng\":\"Annual holiday\",\"esp\":\"Vacaciones anuales\",\"fre\":\"Congés annuels\"}";
            m_l2.refWerte = new List<string> { "Jahresurlaub" };
            // Positional aux values for UArtID, bAbgezogen, bBezahlt and aBeschreibung. "@AI@" is
            // the same marker that Lese_Template_strukky requires for auto-increment templates.
            m_l2.auxWerte = new List<string> { "@AI@", "1", "1", "{}"};
            m_l2.überschreiben = true;
            m.strL2.Add(m_l2);

            m_l2 = new WindowsControlLibrary.Mandanten.strukkyL2();
            m_l2.updWert =
                "{\"ger\":\"Sonderurlaub\",\"eng\":\"Special leave\",\"esp\":\"Licencia especial\",\"fre\":\"Un congé spécial\"}";
            m_l2.refWerte = new List<string> { "Sonderurlaub" };
            m_l2.auxWerte = new List<string> { "@AI@", "0", "1", "{}"};
            m_l2.überschreiben = true;
            m.strL2.Add(m_l2);

            master = m;

            var sz = ZJson.SerializeObject(m);

            var localIndentMaster = ZJson.SerializeObject(m, false);
            var localNoIndent1 = ZJson.Reformat_NoIndented(sz);
            var localNoIndent2 = ZJson.Reformat_Indented(sz);

            return sss;
        }
        catch
        {
        }

        return null;
    }

    public static void JSON_Mixer(strukky A, strukky B, bool ErstelleNeu)
    {
    }

    /// <summary>
    ///     Liest alle Spalten einer Tabelle und speichert sie auf die Template-Datei
    /// </summary>
    public static strukkyL1_Tmpl[] Lese_Template_strukky(string Pfad)
    {
        try
        {
            // The file is read with Encoding.Default, the system ANSI code page on .NET Framework,
            // so non-ASCII names depend on how it was saved.
            var tmpls = new List<strukkyL1_Tmpl>(
                ZJson.DeserializeObject<strukkyL1_Tmpl[]>
                    (File.ReadAllText(Pfad, Encoding.Default)));

            // Defaults einsammeln - ""...
            var dflt = 0;
            strukkyL1_Tmpl tmplDflt = null;
            foreach (var tmpl in tmpls)
            {
                // Only the first "@defaultvalues@" entry is used. dflt ends as its index, or as
                // the list count when none exists.
                if (tmpl.tabellenname == "@defaultvalues@")
                {
                    if (tmpl.strL2.auxValues.Count > 0)
                    {
                        // Version values are found by the position of their marker name in
                        // auxFelder, and the same index is read from auxValues.
                        var verIdx = tmpl.auxFelder.IndexOf("@DocVersion@");
                        if (verIdx > -1) strukky_Version.DocVersion = tmpl.strL2.auxValues[verIdx];
                        verIdx = tmpl.auxFelder.IndexOf("@ZEPHIR_Version@");
                        if (verIdx > -1) strukky_Version.ZpAvVersion = tmpl.strL2.auxValues[verIdx];
                    }

                    tmplDflt = tmpl;
                    break;
                }

                dflt++;
            }

            if (strukky_Version.DocVersion == "")
                VerweisManager.SendeNachricht("@defaultvalues@.DocVersion fehlt.");
            if (strukky_Version.ZpAvVersion == "")
                VerweisManager.SendeNachricht("@defaultvalues@.ZpAvVersion fehlt.");


            // Missing defaults are reported only as a message. RemoveAt then gets an index equal
            // to the count and throws, so the catch returns null.
            if (tmplDflt == null) VerweisManager.SendeNachricht("Die Default-Werte fehlen.");

            // The defaults entry is removed, so the result holds only real table templates.
            tmpls.RemoveAt(dflt);

            foreach (var tmpl in tmpls)
            {
                // Resolution order: template value, then defaults value, then the built-in default
                // (true, or OrdinalIgnoreCase). After this loop every flag has a value, as
                // Builder_strukky needs.
                if (tmpl.autoInc == null) tmpl.autoInc = tmplDflt.autoInc != null ? tmplDflt.autoInc : true;
                if (tmpl.neueZeilen == null) tmpl.neueZeilen = tmplDflt.neueZeilen != null ? tmplDflt.neueZeilen : true;
                if (tmpl.strCmp == null)
                    tmpl.strCmp = tmplDflt.strCmp != null ? tmplDflt.strCmp : StringComparison.OrdinalIgnoreCase;

                if (tmpl.strL2.überschreiben == null)
                    tmpl.strL2.überschreiben =
                        tmplDflt.strL2.überschreiben != null ? tmplDflt.strL2.überschreiben : true;

                // A template with auto-increment should carry "@AI@" among its aux values, and one
                // without should carry "@NextAvailID@". A mismatch only sends a message; the
                // template is kept.
                if (tmpl.autoInc.Value)
                {
                    if (!tmpl.strL2.auxValues.Contains("@AI@"))
                        VerweisManager.SendeNachricht("tablename: " + tmpl.tabellenname +
                                                      " mit AutoInc und ohne @AI@.");
                }
                else
                {
                    if (!tmpl.strL2.auxValues.Contains("@NextAvailID@"))
                        VerweisManager.SendeNachricht("tablename: " + tmpl.tabellenname +
                                                      " ohne AutoInc und ohne @NextAvailID@.");
                }
            }

            return tmpls.ToArray();
        }
        catch (Exception x)
        {
            Trace.WriteLine(x.Message, "DatabaseDef::Read_Template_strukky");
        }

        return null;
    }

    /// <summary>
    /// Shared across calls: the connection is taken once from DbConnection.Current, while the table
    /// is reloaded on every Prepper call.
    /// </summary>
    private static DbConnection dbConnB;
    private static ZephirDataTable zdtB;

    /// <summary>
    /// Merges A's multi-language value into urlaubsarten. Status codes in the extra column are 1
    /// for checked, 2 for added and 3 for changed. B is not read.
    /// </summary>
    public static void Prepper(strukky A, strukky B)
    {
        if (dbConnB == null)
            dbConnB = DbConnection.Current;
        zdtB = new ZephirDataTable(dbConnB, "urlaubsarten", "SELECT * FROM urlaubsarten", a_cd,
            new[] { "UArtID" });
        var Status = zdtB.GetOrdinal("-Status-");
        var JSON = zdtB.GetOrdinal("-JSON-");
        var isogerman = IsoCode.GER;
        zdtB.First();
        while (!zdtB.EOF)
        {
            // Each row's aArt text is parsed once into the JSON column, so the loop below can
            // compare languages without parsing again.
            zdtB[JSON] = new ZJson(isogerman, zdtB.GetString("aArt"));
            zdtB.Next();
        }

        var A_ = new ZJson(isogerman, A.value);

        // Rows are matched on the German text only; the other languages are then compared one by
        // one.
        var A_str = A_.GetString(isogerman);

        int cntInserted;
        do
        {
            bool found = false;
            cntInserted = 0;
            zdtB.First();
            while (!zdtB.EOF)
            {
                var entryStatus = zdtB.GetInt32(Status);

                var B_ = zdtB.GetValue(JSON) as ZJson;

                // Rows with an empty value are marked checked. A row counts toward another pass
                // only when its status changes to 1 here.
                if (B_.IsEmpty)
                {
                    zdtB[Status] = 1; // Überprüft!
                    if (entryStatus != 1) cntInserted++;
                    zdtB.Next();
                    continue;
                }

                if (B_.GetString(isogerman) == A_str)
                {
                    found = true;

                    var nrLangsB = 0;
                    var nrLangsE = 0;
                    foreach (var isoB in B_.IsoCodeKeys)
                    {
                        nrLangsB++;
                        if (isoB == IsoCode.GER)
                        {
                            nrLangsE++;
                            continue;
                        }

                        var cleanValue = A_.GetString(isoB);
                        var entryValue = B_.GetString(isoB);
                        if (cleanValue == entryValue)
                        {
                            nrLangsE++;
                            continue;
                        }

                        // A language is replaced only when the row lacks it or A.overwrite is set.
                        // The whole A.value is then written into A.fieldname.
                        if (string.IsNullOrEmpty(entryValue) || A.overwrite == true)
                        {
                            B_.SetString(isoB, cleanValue);
                            zdtB[A.fieldname] = A.value;
                            zdtB[Status] = 3;
                            nrLangsE++;
                            continue;
                        }
                    }

                    zdtB[Status] = 1;
                }

                zdtB.Next();
            }

            // Rows wurden nicht gefunden - d.h. der Restund ist hinzufügen
            if (!found)
            {
                zdtB.AddRow();
                zdtB[Status] = 2;
                zdtB[JSON] = new ZJson(isogerman, A.value);
                zdtB[A.fieldname] = A.value;
                if (A.fields != null)
                foreach (var key in A.fields.Keys)
                    if (key.StartsWith("@") && key.EndsWith("@"))
                    {
                        var val = A.fields[key];
                        zdtB[key.Replace("@", "")] = val == "@NextAvailID@" ? "NULL" : val;
                    }
            }
        } while (cntInserted > 0);

        // Writes all added and changed rows back through the table's key column UArtID.
        zdtB.Update();
    }

    public static void Prepper2(WindowsControlLibrary.Mandanten.strukkyL1 A)
    {
    }

    #endregion
}

/// <summary>
/// Loads a version-0 DatabaseDef by copying each serialized member into the field with the same
/// name through reflection. LadeStream registers it only when the header gives the 'D' version as
/// 0.
/// </summary>
public class DatenbankDef_Surrogate_V0 : ISerializationSurrogate
{
    public void GetObjectData(object Obj, SerializationInfo Info, StreamingContext Kontext)
    {
    }

    /// <summary>
    /// Field list and name-to-field cache, built on first use and reused across calls on the same
    /// surrogate instance.
    /// </summary>
    private FieldInfo[] a_fi;

    private Hashtable ht;

    /// <summary>
    ///     Setzt die Felder von DatabaseDef aus den serialisierten Werten der Version 0.
    /// </summary>
    public object SetObjectData(object Obj, SerializationInfo Info, StreamingContext Kontext,
        ISurrogateSelector Auswähler)
    {
        dbd = Obj as DatabaseDef;

        if (a_fi == null) a_fi = typeof(DatabaseDef).GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
        if (ht == null) ht = new Hashtable(a_fi.Length);

        // Version is never assigned in this class, so it stays 0 and a version-0 image must carry
        // exactly one member.
        if (Version == 0 && Info.MemberCount != 1)
            throw new SerializationException("DatabaseDef V0: 1 Member erwartet und " +
                                             Info.MemberCount + " Member übergeben.");

        var mbe = Info.GetEnumerator();
        while (mbe.MoveNext())
        {
            var se = mbe.Current;
            FieldInfo fi;
            if (ht.ContainsKey(se.Name))
            {
                // kann direkt aufgerufen werden
                fi = (FieldInfo)ht[se.Name];
            }
            else
            {
                fi = null;
                // Names are matched exactly and case-sensitively. The match is cached so later
                // objects skip the scan, and an unknown member name throws.
                for (var i = 0; i < a_fi.Length; i++)
                    if (string.CompareOrdinal(se.Name, a_fi[i].Name) == 0)
                    {
                        ht.Add(se.Name, a_fi[i]);
                        fi = a_fi[i];
                        break;
                    }

                if (fi == null)
                    throw new SerializationException("TableDef V0: der Member '" + se.Name + "' ist nicht vorhanden.");
            }

            fi.SetValue(dbd, se.Value);
        }

        // viewDef is set to an empty array rather than left null, so callers see no views.
        if (Version == 0) dbd.viewDef = new ViewDef[0];

        // Returning null tells the formatter to keep the populated Obj as the deserialized object.
        return null;
    }

    /// <summary>
    /// Internal and 0 by default; it selects the member-count check above.
    /// </summary>
    internal int Version;
    private DatabaseDef dbd;
}
