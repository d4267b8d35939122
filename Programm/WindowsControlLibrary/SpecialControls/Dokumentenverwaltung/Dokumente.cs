/*
 * Manages document records that pair a database row with a file on a server share. An instance
 * first takes its data from a local file (SetzeDateiInformation), then copies that file into
 * Serverpfad\ZielVerzeichnis (Kopieren), and then writes or overwrites its row through a
 * ZephirDataTable (Save, called by Hinzufügen); Suche loads such a row back into the fields.
 * Several methods decide between filtering on DokumenteNID=Did and on DokumenteNID IS NULL by
 * counting '=' signs in the table's query text. The static members copy a whole document tree from
 * one owner ID to another, delete folders, files and records, and reject paths that are not
 * absolute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using Daten;
using Tools;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary;
using System.ComponentModel;

namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
   public class Dokumente
   {
      #region Konstruktoren

      /// <summary>
      /// Without a table name, DBTable stays null, so Suche(string) must not be used until DBTable
      /// is set.
      /// </summary>
      public Dokumente()
          : base()
      {
          // The connection is captured once here; later changes to DbConnection.Current do not
          // affect this instance.
          dbConn = DbConnection.Current;
      }

      public Dokumente(string Tabellenname)
      {
          dbConn = DbConnection.Current;
          DBTable = Tabellenname;
      }

      /// <summary>
      /// DocID becomes Did, which Save writes to the dokumentenid column and several queries use as
      /// the DokumenteNID filter.
      /// </summary>
      public Dokumente(string Tabellenname, int DocID)
      {
          dbConn = DbConnection.Current;
          DBTable = Tabellenname;
          Did = DocID;
      }
      #endregion

      #region Felder
      /// <summary>
      /// Read anew on each access, so it always reflects the currently logged-in user rather than
      /// the one at construction.
      /// </summary>
      public User user => Benutzerverwaltung.User.Current;
      private readonly DbConnection dbConn;
      public ZephirDate Erstellt { get; set; }
      public ZephirDate Geändert { get; set; }

      public bool Bewegen { get; set; }

      public int Did { get; set; }
      public int ID { get; set; }
      public long Größe { get; set; }

      public string Beschreibung;      
      public string Dateiname { get; set; }
      public string DBTable { get; set; }
      public string PcName { get; set; }      
      public string Pfad { get; set; }
      public string Quelle;
      public string Typ { get; set; }
      public string Verzeichnis { get; set; }
      public string ZielVerzeichnis { get; set; }

      /// <summary>
      /// Defaults give a fresh document an open-ended validity, from today up to DateTime.MaxValue.
      /// </summary>
      public ZephirDate GültigAb = new ZephirDate(DateTime.Today);
      public ZephirDate GültigBis = new ZephirDate(DateTime.MaxValue);

      #endregion

      #region Methoden

      /// <summary>
      /// Refreshes only the size and last-write columns of the row whose ID matches DokHolder.ID,
      /// reading both from the file at DokHolder.Filename; an empty table or an unmatched ID leaves
      /// everything unchanged.
      /// </summary>
      internal void AktualisiereDateiWerte(ZephirDataTable ZDT, DocHolder DokHolder)
      {
         if (ZDT != null && ZDT.RowCount > 0)
         {
            if (ZDT.Locate("ID", DokHolder.ID.ToString()))
            {
               FileInfo Infos = new FileInfo(DokHolder.Filename);
               this.Größe = Infos.Length;
               this.Geändert = new ZephirDate(Infos.LastWriteTime);
               ZDT["fpGroesse"] = Größe;
               ZDT["dateGeaendert"] = Geändert;
               ZDT.Update();
            }
         }
      }
      /// <summary>
      /// Manuelles aktualisieren der Spalten in eine Tabelle
      /// </summary>
      /// <param name="ZDT"></param>
      public void AktualisiereSpaltenWerte(ZephirDataTable ZDT)
      {
         if (ZDT != null && this != null)
         {
            // Only the source, the validity range and the description are written; all other
            // columns of the located row keep their stored values.
            if (ZDT.Locate("ID", this.ID.ToString()))
            {
               ZDT["aQuelle"] = this.Quelle;
               ZDT["dateRunAt"] = this.GültigAb;
               ZDT["dateRunTo"] = this.GültigBis;
               ZDT["aBeschreibung"] = this.Beschreibung;
               ZDT.Update();
            }
         }
      }
      /// <summary>
      /// Renames a folder on disk and rewrites the stored target folder of every row whose path
      /// starts with AlterName; returns a reloaded table, or null if anything throws.
      /// </summary>
      public ZephirDataTable ÄndereVerzeichnis(String AlterName, String NeuerName, ZephirDataTable ZDT, string Serverpfad)
      {
         try
         {
            // me is positive only when the query text holds at least two '=' signs at different
            // positions, as in "aZielVerzeichnis='x' AND DokumenteNID=5"; one or none gives 0 and
            // selects the IS NULL branch.
            int me = ZDT.Query.LastIndexOf("=") - ZDT.Query.IndexOf("=");
            if (me > 0)
                ZDT = this.Suche("aZielVerzeichnis LIKE '" + DbTools.Escape(AlterName.Replace('\\', '/')) + "%' AND DokumenteNID=" + Did.ToString());
            else
            {
                ZDT = this.Suche("aZielVerzeichnis LIKE '" + DbTools.Escape(AlterName.Replace('\\', '/')) + "%' AND DokumenteNID IS NULL ");
            }
            // The disk move runs before any row is touched, so a failing move lands in the catch
            // with the stored paths left unchanged.
            Directory.Move(Serverpfad + @"\" + AlterName, Serverpfad + @"\" + NeuerName);
            ZDT.First();
            while (ZDT.EOF == false)
            {               
               // Stored paths use '/', while AlterName is given with '\\', so the value is
               // converted before replacing and converted back when written.
               string Verzeichnisneu = ZDT.GetString("aZielVerzeichnis").Replace('/', '\\').Replace(AlterName, NeuerName);
               ZDT["aZielVerzeichnis"] = Verzeichnisneu.Replace('\\', '/');
               ZDT.Next();
            }
            // A single Update after the loop commits all rewritten rows together.
            ZDT.Update();
            // After the rename the table is reloaded for rows whose target folder equals the new
            // name exactly, so the caller receives a fresh table rather than the edited one.
            if (me > 0)
               ZDT = this.Suche("aZielVerzeichnis = '" + DbTools.Escape(NeuerName.Replace('\\', '/')) + "' AND DokumenteNID=" + Did.ToString());
            else
            {
                ZDT = this.Suche("aZielVerzeichnis = '" + DbTools.Escape(NeuerName.Replace('\\', '/')) + "' and DokumenteNID IS NULL ");
            }
            return ZDT;
         }
         catch (Exception e1)
         {
            // Every failure is reported and turned into a null result, so callers must check for
            // null before using the returned table.
            VerweisManager.SendeAusnahme(e1);
            ZDT = null;
            return ZDT;
         }
      }
      /// <summary>
      /// Returns false instead of throwing when Save fails; the exception is reported through
      /// VerweisManager.
      /// </summary>
      public bool Hinzufügen(ZephirDataTable ZDT)
      {
         try
         {
            Save(ZDT);
            return true;
         }
         catch (Exception e1)
         {
            VerweisManager.SendeAusnahme(e1);
            return false;
         }
      }
      /// <summary>
      /// The file is deleted first and the result reflects only that step; the row is removed
      /// whenever Suche locates it, even if the file was already gone.
      /// </summary>
      public bool KillDatei(int ID, string Pfad, ZephirDataTable ZDT, bool Meldung = true)
      {
         bool K = KillFile(Pfad, Meldung);
         if (this.Suche("ID", ID.ToString(), ZDT))
            ZDT.DeleteRow();
         ZDT.Update();
         return K;
      }
      /// <summary>
      /// Rows are removed only after the folder was deleted on disk; if deletion fails, the passed
      /// table comes back untouched.
      /// </summary>
      public ZephirDataTable KillOrdner(String TeilOrdner, String VollOrdner, ZephirDataTable ZDT)
      {
         if (KillDirectory(VollOrdner))
         {
            int me = ZDT.Query.LastIndexOf("=") - ZDT.Query.IndexOf("=");
            if (me > 0)
                ZDT = this.Suche("aZielVerzeichnis LIKE '" + DbTools.Escape(TeilOrdner.Replace("\\", "/")) + "%' AND DokumenteNID=" + Did.ToString());
            else
            {
                ZDT = this.Suche("aZielVerzeichnis LIKE '" + DbTools.Escape(TeilOrdner.Replace("\\", "/")) + "%' AND DokumenteNID IS NULL");
            }
            // Rows are deleted from the last one backwards, and the loop ends only once BOF
            // becomes true, which has to come from DeleteRow's cursor handling.
            ZDT.Last();
            while (ZDT.BOF == false)
            {
               ZDT.DeleteRow();
            }

            ZDT.Update();
         }
         return ZDT;
      }
      /// <summary>
      /// Copies Pfad into Serverpfad\ZielVerzeichnis\Dateiname, e.g. "D:\Docs" + "12\Rechnungen" +
      /// "a.pdf" gives "D:\Docs\12\Rechnungen\a.pdf"; a non-absolute Serverpfad throws
      /// ArgumentException from ValidierePfad.
      /// </summary>
      public virtual bool Kopieren(string Serverpfad)
      {
         ValidierePfad(Serverpfad);

         string DirRueck = Serverpfad + '\\' + ZielVerzeichnis;
         string Rueckpfad = DirRueck + @"\" + Dateiname;

         if (!Directory.Exists(DirRueck))
         {
            Directory.CreateDirectory(DirRueck);
         }
         // A missing source file yields false without a message.
         if (File.Exists(Pfad))
         {
            if (File.Exists(Rueckpfad))
            {
               // Declining the overwrite prompt aborts with false before anything is copied.
               if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Zieldatei existiert bereits! Überschreiben?"), Sprachtools.Translate("Überschreiben"), MessageBoxButtons.YesNo) == DialogResult.No)
               {
                  return false;
               }
            }

            try
            {
               File.Copy(Pfad, Rueckpfad, true);
               try
               {
                  // Failing to clear the attributes of the copy is ignored; the copy itself
                  // already succeeded.
                  File.SetAttributes(Rueckpfad, FileAttributes.Normal);
               }
               catch
               {
               }
               // With Bewegen set, the source is made writable and deleted, turning the copy into
               // a move.
               if (Bewegen)
               {
                  File.SetAttributes(Pfad, FileAttributes.Normal);
                  File.Delete(Pfad);
               }
               // The copy's last-access time is stamped with the creation time read from Pfad.
               System.DateTime SetCreationTime = File.GetCreationTime(Pfad);
               File.SetLastAccessTime(Rueckpfad, SetCreationTime);
               // Records the machine that did the copy; Save stores it in aPcName.
               this.PcName = SystemInformation.ComputerName;
            }
            catch (Exception f)
            {
               // Copy errors are shown to the user as a message and give false rather than being
               // rethrown.
               VerweisManager.SendeNachricht(f.Message);
               return false;
            }
            return true;
         }
         else
         {
            return false;
         }
      }
      /// <summary>
      /// If DateiName does not exist, the previously stored Größe is formatted instead.
      /// </summary>
      public virtual string LadeGröße(string DateiName)
      {
         if (File.Exists(DateiName))
         {
            Größe = new FileInfo(DateiName).Length;
         }
         if (Größe == 0)
         {
            return "0 Byte";
         }

         int Count = 0;
         double dimensionlosGroesse = Größe;
         string[] groessenbezeichner =
         {
            "Byte", "KB", "MB", "GB", "TB"
         };
         // Divides by 1024 until the value is at most 1024 or TB is reached, e.g. 5242880 -> 5120
         // (KB) -> 5 (MB) gives "5 MB", while exactly 1024 stays "1024 Byte".
         while (dimensionlosGroesse > 1024 && Count < 4)
         {
            dimensionlosGroesse /= 1024;
            Count++;
         }
         // The "#.##" format drops trailing zeros and uses the current culture's decimal
         // separator.
         return string.Format("{0:#.##} {1}", dimensionlosGroesse, groessenbezeichner[Count]);
      }
      public virtual string LadeStatus()
      {
         if (!Bewegen)
         {
            return Sprachtools.Translate("Kopiert");
         }
         else
         {
            return Sprachtools.Translate("Verschoben");
         }
      }
      /// <summary>
      /// Returns 0 when the text is null or not an integer, since TryParse then sets Result to 0.
      /// </summary>
      public int LadeUser(string Table, int ID)
      {
         int Result;
         int.TryParse(dbConn.gettext($"SELECT aUser FROM {Table} WHERE ID={ID}"), out Result);

         return Result;
      }
      /// <summary>
      /// Writes every field into the row matching Dateiname, adding a row if needed, and commits
      /// with Update.
      /// </summary>
      public void Save(ZephirDataTable ZDT)
      {
         // File names are stored in lower case, with null becoming "", so the Locate below matches
         // regardless of the case they were given in.
         Dateiname = Dateiname?.ToLower() ?? "";
         // Locate positions ZDT on an existing row with that name; only when none is found a new
         // row is added, so saving the same file name again overwrites its record.
         if (!ZDT.Locate("aDateiName", Dateiname))
         {
            ZDT.AddRow();
         }
         // With Did 0 the dokumentenid column is not written and the folder only when one is set;
         // with a Did both are written, so ZielVerzeichnis must not be null there.
         if (Did == 0)
         {
            if (!string.IsNullOrEmpty(ZielVerzeichnis))
            {
               // Stored folders use '/' as separator, matching the converted values used by the
               // queries in this class.
               ZDT["aZielVerzeichnis"] = ZielVerzeichnis.Replace("\\", "/");
            }
         }
         else
         {
            ZDT["dokumentenid"] = Did;
            ZDT["aZielVerzeichnis"] = ZielVerzeichnis.Replace("\\", "/");
         }
         ZDT["aPfad"] = Pfad;
         ZDT["aDateiName"] = Dateiname;
         ZDT["aVerzeichnis"] = Verzeichnis;
         ZDT["aTyp"] = Typ;
         ZDT["DateErstellt"] = Erstellt;
         ZDT["DateGeaendert"] = Geändert;
         ZDT["fpGroesse"] = Größe;
         ZDT["bMove"] = Bewegen;
         ZDT["aQuelle"] = Quelle;
         ZDT["aBeschreibung"] = Beschreibung;
         ZDT["dateRunAt"] = GültigAb;
         ZDT["dateRunTo"] = GültigBis;
         ZDT["aPcName"] = PcName;
         ZDT.Update();
      }
      /// <summary>
      /// Takes only the creation and last-write times; being virtual, derived classes may take more
      /// from the FileInfo.
      /// </summary>
      public virtual void SetzeDaten(FileInfo Datei)
      {
         Erstellt = new ZephirDate(Datei.CreationTime);
         Geändert = new ZephirDate(Datei.LastWriteTime);
      }
      public ZephirDataTable SetzeDatenTabelle(string Ordner)
      {            
            // The resulting query holds two '=' signs, so the three-argument Suche later also
            // loads Did and ZielVerzeichnis from it.
            return Suche("aZielVerzeichnis='" + DbTools.Escape(Ordner.Replace("\\", "/")) + "' AND DokumenteNID=" + Did.ToString());
      }
      public ZephirDataTable SetzeDatenTabelleLeer(string Ordner)
      {
         ZephirDataTable ZDT;
         // An empty folder name selects rows with neither folder nor NID; that query has no '=',
         // so the three-argument Suche loads neither Did nor ZielVerzeichnis from it.
         if (Ordner == "")
         {
             ZDT = Suche("aZielVerzeichnis IS NULL AND DokumenteNID IS NULL");
         }
         else
         {
             // Here the query has exactly one '=', so the three-argument Suche loads
             // ZielVerzeichnis but not Did.
             ZDT = Suche("aZielVerzeichnis='" + DbTools.Escape(Ordner.Replace("\\", "/")) + "'AND DokumenteNID IS NULL");
         }
         return ZDT;
      }
      /// <summary>
      /// For an existing file, e.g. "C:\x\Bericht.PDF", this sets Dateiname "Bericht.PDF", the
      /// folder and Typ "PDF"; for a missing file only Pfad is cleared and the other fields keep
      /// their values.
      /// </summary>
      public virtual void SetzeDateiInformation()
      {
         if (File.Exists(Pfad))
         {
            FileInfo File1 = new FileInfo(Pfad);

            Dateiname = System.IO.Path.GetFileName(Pfad);
            Verzeichnis = File1.DirectoryName;
            Typ = Path.GetExtension(Pfad);
            // Path.GetExtension includes the leading dot, which is stripped here; a file without
            // an extension leaves Typ empty.
            if (Typ.IndexOf(".") == 0)
            {
               Typ = Typ.Remove(0, 1);
            }
            SetzeDaten(File1);
         }
         else
         {
            Pfad = "";
         }
      }
      /// <summary>
      /// Tonull writes NULL into aUser, otherwise the current user's ID; database errors are
      /// swallowed silently.
      /// </summary>
      public void SetzeUser(int ID, string Table, bool Tonull)
      {
         string Query = $"UPDATE {Table} SET aUser={(Tonull ? "NULL" : user.ID.ToString())} WHERE ID={ID}";
         try
         {

            dbConn.nonquery(Query);
         }
         catch (Exception)
         {

         }
      }

      /// <summary>
      /// Builds a table over DBTable with ID as its key column; any failure during construction
      /// returns null instead of throwing.
      /// </summary>
      public ZephirDataTable Suche(string Suche)
      {
         try
         {
            return new ZephirDataTable(dbConn, DBTable, "SELECT * FROM " + DBTable + " WHERE " + Suche, null, new string[]
            {
               "ID"
            });

         }
         catch
         {
            return null;
         }      
      }
      /// <summary>
      /// Locates the row where column Werte equals Suche and copies its columns into the fields;
      /// returns false when nothing is found or an error occurs.
      /// </summary>
      public bool Suche(string Werte, string Suche, ZephirDataTable ZDT)
      {
         try
         {
            if (ZDT.Locate(Werte, Suche) == true)
            {
               this.Pfad = ZDT.GetString("aPfad");
               this.Dateiname = ZDT.GetString("aDateiName");
               // Two or more '=' in the query load both Did and ZielVerzeichnis, exactly one loads
               // only ZielVerzeichnis, and none loads neither, leaving those fields as they were.
               int me = ZDT.Query.LastIndexOf("=") - ZDT.Query.IndexOf("=");
               if (me > 0)
               {
                  this.Did = ZDT.GetInt32("dokumentenid");
                  this.ZielVerzeichnis = ZDT.GetString("aZielVerzeichnis");
               }
               else if (ZDT.Query.Contains("="))
               {
                  this.ZielVerzeichnis = ZDT.GetString("aZielVerzeichnis");
               }
               this.Verzeichnis = ZDT.GetString("aVerzeichnis");
               this.Typ = ZDT.GetString("aTyp");
               this.Erstellt = ZDT.GetZephirDate("dateErstellt");
               this.Geändert = ZDT.GetZephirDate("dateGeaendert");
               this.Größe = ZDT.GetInt32("fpGroesse");
               this.Bewegen = ZDT.GetBoolean("bMove");
               this.Quelle = ZDT.GetString("aQuelle");
               this.Beschreibung = ZDT.GetString("aBeschreibung");
               this.GültigAb = ZDT.GetZephirDate("dateRunAt");
               this.GültigBis = ZDT.GetZephirDate("dateRunTo");
               this.PcName = ZDT.GetString("aPcName");
               this.ID = ZDT.GetInt32("id");
               return true;
            }
         }
         catch (Exception e1)
         {
            // Errors only go to the log, with no message to the user, and end in false.
            VerweisManager.SendeAusnahme(e1, null, null, null, null, null, false, MessageOutput.Log);
         }
         return false;
      }
      #endregion
      #region 
      /// <summary>
      /// Walks the Quellname tree recursively; each file that has a record under AlteID with the
      /// same name and relative folder is copied into Zielname and gets a new record under NeueID.
      /// </summary>
      public static void DokKopierfunktionausführen(string Dokpfad, String Quellname, String Zielname, bool Dateienkopieren, ZephirDataTable ZDT, int NeueID, int AlteID, string Zielverzeichnisroot, string Tabellenname)
      {
         DirectoryInfo Quelldir = new DirectoryInfo(Quellname);
         DirectoryInfo[] Directorys = Quelldir.GetDirectories();

         if (!Directory.Exists(Zielname))
         {
            Directory.CreateDirectory(Zielname);
         }
         if (Dateienkopieren)
         {
            FileInfo[] Quelldateien = Quelldir.GetFiles();
            foreach (FileInfo Quelldatei in Quelldateien)
            {
               // Relative folder as stored in the table, e.g. Dokpfad "D:\Art\" and a file in
               // "D:\Art\7\Bilder" give "7/Bilder".
               string AktuellesVerzeichnis = Quelldatei.DirectoryName.Replace(Dokpfad, "").Replace('\\', '/');
               using (IDataReaderEx Reader = DatabaseLibrary.DbConnection.Current.getResultReaderEx($"SELECT * FROM {Tabellenname} WHERE dokumentenid = {AlteID} AND adateiname = '{DbTools.Escape(Quelldatei.Name)}' AND azielverzeichnis = '{DbTools.Escape(AktuellesVerzeichnis)}'"))
               {
                  if (Reader.Read())
                  {
                     // The shared table is cleared before each new record is saved through it.
                     ZDT.Clear();
                     string DateiPfad = Path.Combine(Zielname, Quelldatei.Name);
                     // CopyTo with overwrite false throws if the target exists, and that exception
                     // is not caught in this method.
                     Quelldatei.CopyTo(DateiPfad, false);
                     FileInfo Zieldatei = new FileInfo(DateiPfad);
                     Dokumente Fotoseite = new Dokumente(Tabellenname, NeueID);

                     // Pfad first points at the copy so SetzeDateiInformation reads its metadata,
                     // then is reset to the source path that is stored.
                     Fotoseite.Pfad = DateiPfad;
                     Fotoseite.SetzeDateiInformation();
                     Fotoseite.Pfad = Quelldatei.FullName;
                     Fotoseite.Verzeichnis = Quelldatei.DirectoryName;
                     Fotoseite.ZielVerzeichnis = NeueID.ToString();
                     // The new folder is NeueID plus the path below Zielverzeichnisroot, e.g. root
                     // "D:\Art\9" and a copy in "D:\Art\9\Bilder" give "9\Bilder", which Save
                     // stores as "9/Bilder".
                     string UnterVerzeichnis = Zieldatei.DirectoryName.Substring(Zielverzeichnisroot.Length, Zieldatei.DirectoryName.Length - Zielverzeichnisroot.Length);
                     if (!string.IsNullOrEmpty(UnterVerzeichnis))
                     {
                        Fotoseite.ZielVerzeichnis += UnterVerzeichnis;
                     }
                     Fotoseite.Bewegen = false;
                     Fotoseite.Größe = Zieldatei.Length;
                     Fotoseite.PcName = SystemInformation.ComputerName;
                     // Source, description and validity range are taken from the old record, not
                     // from the copied file.
                     Fotoseite.Quelle = Reader.GetString("aQuelle");
                     Fotoseite.Beschreibung = Reader.GetString("aBeschreibung");
                     Fotoseite.GültigBis = Reader.GetZephirDate("DATERUNTO");
                     Fotoseite.GültigAb = Reader.GetZephirDate("DATERUNAT");
                     // Hinzufügen reports and swallows save errors, so one failing record does not
                     // stop the walk.
                     Fotoseite.Hinzufügen(ZDT);
                  }
               }
            }
         }
         // Subfolders are recreated and walked even when Dateienkopieren is false, so the folder
         // structure is copied on its own.
         foreach (DirectoryInfo Unterverzeichnis in Directorys)
         {
            string DiVerzeichnis = Path.Combine(Zielname, Unterverzeichnis.Name);
            DokKopierfunktionausführen(Dokpfad, Unterverzeichnis.FullName, DiVerzeichnis, Dateienkopieren, ZDT, NeueID, AlteID, Zielverzeichnisroot, Tabellenname);
         }
      }
      /// <summary>
      /// Maps the table name to its base path, and for customer documents Dokumentart chooses
      /// customers (true) or suppliers (false); unknown table names return without doing anything.
      /// </summary>
      public static void DokumenteKopieren(int AlteID, int NeueID, string Dokumenttabelle, bool Dokumentart)
      {
          string Dokpfad = "";
          string AltesPath = "";
          string NeuesPath = "";
          string pfad = "";

          DocPfad docpfad = new DocPfad(User.Current);
          switch (Dokumenttabelle)
          {
              case "artikeldokumente":
                  pfad = docpfad.Artikel;
                  AltesPath = docpfad.Artikel + AlteID;
                  NeuesPath = docpfad.Artikel + NeueID;
                  Dokumenttabelle = "artikeldokumente";
                  break;
              case "kundendokumente":
                  if (Dokumentart)
                  {
                      pfad = docpfad.Kunde;
                      AltesPath = docpfad.Kunde + AlteID;
                      NeuesPath = docpfad.Kunde + NeueID;
                  }
                  else
                  {
                      pfad = docpfad.Lieferanten;
                      AltesPath = docpfad.Lieferanten + AlteID;
                      NeuesPath = docpfad.Lieferanten + NeueID;
                  }
                  Dokumenttabelle = "kundendokumente";
                  break;
              case "leiharbeiterdokumente":
                  pfad = docpfad.Leihpersonal;
                  AltesPath = docpfad.Leihpersonal + AlteID;
                  NeuesPath = docpfad.Leihpersonal + NeueID;
                  Dokumenttabelle = "leiharbeiterdokumente";

                  break;
              case "personaldokumente":
                  pfad = docpfad.Personal;
                  AltesPath = docpfad.Personal + AlteID;
                  NeuesPath = docpfad.Personal + NeueID;
                  Dokumenttabelle = "personaldokumente";
                  break;
              default:
                  return;

          }
          if (Directory.Exists(AltesPath))
          {
              DirectoryInfo Quelldir = new DirectoryInfo(AltesPath);
              DirectoryInfo[] Directorys = Quelldir.GetDirectories();
              string Anzahl = DatabaseLibrary.DbConnection.Current.gettext($"SELECT COUNT(*) FROM {Dokumenttabelle} WHERE dokumentenid ={AlteID}");
              // The dialog is shown only when the old folder has subfolders or the old owner has
              // records; Anzahl null also counts as no records.
              if (Directorys.Length != 0 || (Anzahl != null && Anzahl != "0"))
              {
                  Daten.MessageResult<(bool, bool)> mr = VerweisManager.Instanz.ShowDokKopierDialog();
                  if (mr.Option == MessageOption.OK)
                  {
                      // Item1 is passed on as Dateienkopieren; with only Item2 set, the walk still
                      // runs but only recreates folders.
                      if (mr.Value.Item1 || mr.Value.Item2)
                      {
                          // The query has two '=' signs, so records saved through this table carry
                          // the NeueID owner.
                          ZephirDataTable ZDT = new ZephirDataTable(DatabaseLibrary.DbConnection.Current, Dokumenttabelle, $"SELECT * FROM {Dokumenttabelle} WHERE aZielVerzeichnis='{DatabaseLibrary.DbTools.Escape(NeueID.ToString().Replace("\\", "/"))}' AND DokumenteNID={NeueID}", null, new string[]
                          {
                               "ID"
                          });

                          // NeuesPath doubles as the root, so every new ZielVerzeichnis starts
                          // with NeueID.
                          DokKopierfunktionausführen(pfad, AltesPath, NeuesPath, mr.Value.Item1, ZDT, NeueID, AlteID, NeuesPath, Dokumenttabelle);

                      }
                  }
                  else
                  {
                      return;
                  }
              }
          }
      }
      /// <summary>
      /// Deletes all rows of the owner first; on a database error a message is shown and false is
      /// returned with the folder untouched.
      /// </summary>
      public static bool KillDid(int DokID, string TabellenName, string Pfad, bool Meldung)
      {


         try
         {
            DatabaseLibrary.DbConnection.Current.nonquery($"DELETE FROM {TabellenName} WHERE DokumentenID={DokID}");
         }
         catch (Exception e1)
         {
            VerweisManager.SendeNachricht(Sprachtools.Translate("Zugriff auf Datenbank fehlgeschlagen! Grund: {0}", e1.Message));

            return false;
         }
         // An empty, "\\" or missing path only produces an optional message; the method still
         // returns true because the rows are already gone.
         if (Pfad == "" || Pfad == "\\" || Directory.Exists(Pfad) == false)
         {
            if (Meldung)
            {
               VerweisManager.SendeNachricht(Sprachtools.Translate("Die zugehörigen Dokumente konnten nicht gelöscht werden, da der Serverpfad nicht verfügbar ist!"));
            }
         }
         else
         {
            // The result of KillDirectory is not checked, so a failed folder deletion still
            // returns true.
            KillDirectory(Pfad);
         }
         return true;

      }
      /// <summary>
      /// Throws ArgumentException for non-absolute paths, returns false for a missing folder, and
      /// reports and returns false on deletion errors.
      /// </summary>
      public static bool KillDirectory(String Pfad)
      {
         ValidierePfad(Pfad);

         if (!Directory.Exists(Pfad))
         {
            return false;
         }
         try
         {
            // Each subfolder is removed in its own recursive call before the recursive Delete of
            // the folder itself.
            foreach (string dir in Directory.GetDirectories(Pfad))
            {
               KillDirectory(dir);
            }
            Directory.Delete(Pfad, true);
            return true;
         }
         catch (Exception e1)
         {
            VerweisManager.SendeAusnahme(e1);
            return false;
         }

      }
      /// <summary>
      /// A non-absolute path throws ArgumentException, and errors from File.Delete are not caught
      /// here.
      /// </summary>
      public static bool KillFile(string Pfad, bool notification = true)
      {
         ValidierePfad(Pfad);

         if (File.Exists(Pfad))
         {
            File.Delete(Pfad);
            return true;
         }
         else
         {
            if (notification)
            {
               VerweisManager.SendeNachricht(Sprachtools.Translate("Die zu löschende Datei existiert nicht mehr."));
            }
            return false;
         }
      }
      /// <summary>
      /// Copies Quelle into Ziel recursively, overwriting existing files; the first error not
      /// handled per file ends the whole copy, leaving what was already copied in place.
      /// </summary>
      public static void KopiereOrdner(string Quelle, string Ziel)
      {
         try
         {
            // A trailing separator is appended so that file names can simply be concatenated; an
            // empty Ziel fails here and reaches the outer catch.
            if (Ziel[Ziel.Length - 1] != Path.DirectorySeparatorChar)
               Ziel += Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Ziel);

            foreach (string f in Directory.GetFileSystemEntries(Quelle))
            {
               if (Directory.Exists(f))
                  KopiereOrdner(f, Ziel + Path.GetFileName(f));
               else
               {
                  try
                  {
                     File.Copy(f, Ziel + Path.GetFileName(f), true);
                  }
                  catch (Exception e)
                  {
                     if (e is IOException || e is UnauthorizedAccessException)
                     {
                        // File is readonly, let's try this...
                        var dst = Ziel + Path.GetFileName(f);
                        var attrib = File.GetAttributes(dst);
                        File.SetAttributes(dst, attrib & ~FileAttributes.ReadOnly); // Turn off readonly
                        File.Copy(f, dst, true); // overwrite the destination file
                        File.SetAttributes(dst, attrib); // restore old attributes

                     }
                     else
                        throw;
                  }
               }
            }
         }
         catch (Exception e1)
         {
            VerweisManager.SendeAusnahme(e1);

         }

      }
      /// <summary>
      /// Rejects null, relative paths and paths made only of slashes, e.g. "\\" or "/"; "C:\\"
      /// trims to "C:" and passes.
      /// </summary>
      private static void ValidierePfad(string Pfad)
      {
         if (Pfad == null || !Path.IsPathRooted(Pfad) || Pfad.Trim('\\', '/') == "")
         {
            throw new ArgumentException(Sprachtools.Translate("Es muss ein absoluter Pfad angegeben werden!"));
         }
      } 
      #endregion
   }
}
