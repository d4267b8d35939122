/*
 * Helpers for update package files: bzip2 compression through BzipStream, an optional header in
 * front of the data, package path building, name cleanup and a rewrite of an embedded assembly
 * identity. SchreibeMagischenKopf and SchreibeKopfGröße build a header that Komprimiere can write,
 * as its Kopf, ahead of the compressed bytes. Dekomprimiere_Raw reverses this: it strips such a
 * header into a character-to-byte table, then decompresses. The VorbereiteStream overloads take
 * in-memory or decompressed file data and replace an identity string stored at a fixed offset.
 */
using System.Collections.Generic;
using System.IO;
using System;
using Tools;
using SyneLin;
using System.Diagnostics;
using System.Windows.Forms;
using WindowsControlLibrary.Bzip2;
using Daten;
using static Tools.ZephirPaket;
using System.Reflection;

namespace UpdateLibrary
{
    public static class Toolz
    {
        /// <summary>
        /// Quote characters that Säuberer strips from both ends.
        /// </summary>
        static private char[] cc = new char[] { '\'', '`' };

        #region Methods

        /// <summary>
        /// Data that starts with the bzip2 signature BZh is decompressed, giving null if BzipStream
        /// reports an error. Any other data, including inputs of three bytes or fewer, is returned
        /// unchanged.
        /// </summary>
        public static byte[] Dekomprimiere(byte[] Buffer_in)
        {
            Trace.WriteLine("CHECK1");

            int cmp_ok = -1;

            byte[] bufer;

            if (Buffer_in.Length > 3 &&
                Buffer_in[0] == 'B' && Buffer_in[1] == 'Z' && Buffer_in[2] == 'h')
            {
                bufer = BzipStream.Decompress(Buffer_in);
                cmp_ok = BzipStream.GetLastError();
            }
            else
            {
                bufer = Buffer_in;
                cmp_ok = 0;
            }

            if (cmp_ok != 0)
                return null;

            return bufer;
        }

        public static MemoryStream Dekomprimiere(string Stream_pfad,
            out Dictionary<char, byte> VersHT)
        {
            byte[] buffer = Dekomprimiere_Raw(Stream_pfad, out VersHT);
            if (buffer != null)
                return new MemoryStream(buffer);
            else
                return null;
        }

        public static byte[] Dekomprimiere_Raw(string Stream_pfad,           
            out Dictionary<char, byte> VersHT)
        {
            Trace.WriteLine("Decompress_RAW");

            // Created before any check, so callers get an empty table when the file is missing or
            // has no header.
            VersHT = new Dictionary<char, byte>();

            // Exceptions are passed to VerweisManager.SendeAusnahme and rethrown, while a missing
            // file only logs and returns null.
            try
            {
                if (!File.Exists(Stream_pfad))
                {
                    Trace.WriteLine("Die Datei '" + Stream_pfad + "' konnte nicht gefunden werden.", "Decompress");
                    return null;
                }
                Trace.WriteLine("Dateiname: " + Stream_pfad, "Decompress0");

                Trace.WriteLine("Load1");

                // bzip2 über SharpZipLib (BzipStream): keine libbz2.dll zu laden
                Trace.WriteLine("Load2");

                using (FileStream fs = new FileStream(Stream_pfad, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    if (fs == null)
                    {
                        Trace.WriteLine("Stream is null");
                    }
                    else
                    {
                        Trace.WriteLine("Streamlength: " + fs.Length.ToString());
                    }
                    byte[] bufer = new byte[fs.Length];

                    Trace.WriteLine("Buffer lesen");
                    int c = fs.Read(bufer, 0, bufer.Length);
                    Trace.WriteLine("Buffer gelesen: " + c.ToString());

                    // A header starts with these two marker bytes; byte 2 is its version and byte
                    // 3 the length of the pair area that follows. Example: C5 DE 01 02 k v gives
                    // the table {k: v}, and the data starts at offset 6. A repeated key makes
                    // Dictionary.Add throw. Data without the marker is passed on whole.
                    if (bufer[0] == 197 && bufer[1] == 222) // 0xC5, 0xDE
                    {
                        byte vers = bufer[2];
                        if (vers == 1)
                        {
                            byte kopfgr = bufer[3];

                            for (int i = 0; i < kopfgr; i += 2)
                            {
                                VersHT.Add((char)bufer[i + 4], bufer[i + 5]);
                            }

                            int headsize = kopfgr + 4;
                            byte[] tmp = new byte[fs.Length - headsize];
                            Array.Copy(bufer, headsize, tmp, 0, tmp.Length);
                            bufer = tmp;
                        }
                        else
                        {
                            throw new ArgumentException("Unbekannte Headerversion: " + vers.ToString());
                        }
                    }

                    Trace.WriteLine("Decompress starten");
                    return Dekomprimiere(bufer);
                }
            }
            catch (Exception e)
            {
                VerweisManager.SendeAusnahme(e);
                throw;
            }
        }

        public static bool IstCstm(string Wert)
        {
            return Wert.Trim().ToLower().StartsWith("cstm_");
        }

        /// <summary>
        /// Writes Kopf as given, then the compressed input. It returns false with a warning if
        /// BzipStream reports an error, or logs and returns false on an exception. FileMode.Create
        /// truncates an existing file before anything is written, so on failure the file holds at
        /// most the header.
        /// </summary>
        public static bool Komprimiere(MemoryStream MStream, byte[] Kopf, string Stream_pfad)
        {
            using (FileStream cmp_fs = new FileStream(Stream_pfad, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                try
                {
                    if (Kopf != null && Kopf.Length != 0)
                        cmp_fs.Write(Kopf, 0, Kopf.Length);

                    byte[] buffer = BzipStream.Compress(MStream.ToArray(), 9);

                    if (BzipStream.GetLastError() == 0)
                    {
                        cmp_fs.Write(buffer, 0, buffer.Length);
                    }
                    else
                    {
                        VerweisManager.SendeNachricht_OBSOLETE("Der Stream konnte nicht komprimiert werden.",
                            "Fehler bei der Kompression.",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message, "Compress");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// InArbeitOrdner selects a relative Database folder, created if missing, instead of the
        /// configured database folder. Either way the package subfolder comes from
        /// Datenbank.LadePaketName. Versions with Major below 4 get .bz2, all others .bzx.
        /// </summary>
        public static string LadeUpdateDatei(Version Version, string Typ, bool InArbeitOrdner = false)
        {            
            string pfad;

            if (InArbeitOrdner)
            {
                pfad = Path.Combine("Database", Datenbank.LadePaketName(Version));
                Directory.CreateDirectory(pfad);
            }
            else
            {
                pfad = Path.Combine(AdminEinstellungen.Laden(false).DatenbankOrdner, Datenbank.LadePaketName(Version));
            }

            string dsn = pfad + "\\DBUpdate_" + VersionHelper.Format(Version, false, '-') + "_" + Typ +
                (Version.Major < 4 ? ".bz2" : ".bzx");

            return dsn;
        }

        /// <summary>
        /// Strips one character from each end only when the first and the last character are both a
        /// quote or backtick, not necessarily the same one. Example: `fk1` gives fk1, while 'ab and
        /// an empty string stay unchanged.
        /// </summary>
        public static string Säuberer(string S)
        {
            if (S.IndexOfAny(cc) == 0 && S.LastIndexOfAny(cc) == S.Length-1)
                return S.Substring(1, S.Length - 2);

            return S;
        }

        /// <summary>
        /// Writes the marker bytes, version 1, a placeholder 0 for the header length and one
        /// key/value pair. Callers can append more pairs and then call SchreibeKopfGröße to fill in
        /// the length.
        /// </summary>
        public static void SchreibeMagischenKopf(ref MemoryStream MStream)
        {

            MStream.WriteByte(0xC5);
            MStream.WriteByte(0xDE);//2
            MStream.WriteByte(1);
            MStream.WriteByte(0);//4
            MStream.WriteByte(121); // Y
            MStream.WriteByte(4); //5
        }

        /// <summary>
        /// Stores the number of bytes after the first four as the header length at offset 3, then
        /// returns to the old position. Example: right after SchreibeMagischenKopf the position is
        /// 6, so 2 is stored. Convert.ToByte throws OverflowException once that count passes 255.
        /// </summary>
        public static void SchreibeKopfGröße(ref MemoryStream MStream)
        {
            long ps = MStream.Position;
            MStream.Seek(3, SeekOrigin.Begin);
            MStream.WriteByte(Convert.ToByte((ps - 4)));//8
            MStream.Seek(ps, SeekOrigin.Begin);
        }

        /// <summary>
        /// Reads everything from MS's current position on. Byte 22 is a length prefix, and bytes 23
        /// to 36 are checked against UpdateLibrary,. On a match the first 22 bytes are kept, the
        /// old identity is dropped, and the full name of DatabaseDef's assembly is written with its
        /// own length byte. Example: a length byte of 40 gives vs = 63, so bytes 22 to 62 are
        /// replaced. Without a match the data is copied as is; with 22 bytes or fewer the returned
        /// stream is empty.
        /// </summary>
        public static MemoryStream VorbereiteStream(MemoryStream MS)
        {
            MemoryStream MStream = new MemoryStream();

            int l = (int)(MS.Length - MS.Position);

            byte[] buf = new byte[l];

            MS.Read(buf, 0, l);

            if (buf != null && buf.Length > 22)
            {
                int vs = 0;
                //  MD50"UpdateLibrary__,xx_XX_Release__	
                if (System.Text.Encoding.Default.GetString(buf, 23, 14) == "UpdateLibrary,")
                {
                    // alte MD5 Hash Kennung überspringen
                    vs = buf[22] + 22 + 1;
                    // Bis inkl. Kennung schreiben
                    MStream.Write(buf, 0, 22);

                    // wird von UpdateLibrary.dll geschrieben
                    string s = Assembly.GetAssembly(typeof(DatabaseDef)).GetName().ToString();
                    // Each character becomes one byte, so Convert.ToByte throws if the name is
                    // longer than 255 characters or holds a character above 255.
                    MStream.WriteByte(Convert.ToByte(s.Length));
                    foreach (char c in s)
                        MStream.WriteByte(Convert.ToByte(c));
                }

                // Ab ende Kennung schreiben
                MStream.Write(buf, vs, Convert.ToInt32(buf.Length - vs));

                // Rewound so the caller reads from the start.
                MStream.Position = 0;
            }

            return MStream;
        }

        /// <summary>
        /// Macht das gleiche wie Dekomprimiere_Raw, erzeugt aber
        /// ein Stream aus dem Buffer.
        /// </summary>
        /// <param name="Dateiname"></param>
        /// <returns></returns>
        public static MemoryStream VorbereiteStream(string Dateiname, out Dictionary<char, byte> VersHT)
        {
            // Applies the same rewrite as the MemoryStream overload to the decompressed file
            // content. A null result from Dekomprimiere_Raw leaves the returned stream empty.
            MemoryStream MStream = new MemoryStream();

            byte[] buf = Dekomprimiere_Raw(Dateiname, out VersHT);

            if (buf != null && buf.Length > 22)
            {
                int vs = 0;
                //  MD50"UpdateLibrary__,xx_XX_Release__	
                if (System.Text.Encoding.Default.GetString(buf, 23, 14) == "UpdateLibrary,")
                {
                    // alte MD5 Hash Kennung überspringen
                    vs = buf[22] + 22 + 1;
                    // Bis inkl. Kennung schreiben
                    MStream.Write(buf, 0, 22);

                    // wird von UpdateLibrary.dll geschrieben
                    string s = Assembly.GetAssembly(typeof(DatabaseDef)).GetName().ToString();
                    MStream.WriteByte(Convert.ToByte(s.Length));
                    foreach (char c in s)
                        MStream.WriteByte(Convert.ToByte(c));
                }

                // Ab ende Kennung schreiben
                MStream.Write(buf, vs, Convert.ToInt32(buf.Length - vs));

                MStream.Position = 0;
            }

            return MStream;
        }

        #endregion
    }
}
