/*
 * Wraps one row of the skraktualisierung table, found by ID or by year plus a number contained in
 * its Bezeichnung. Its change history lives in the shared history table under the Sachkontenrahmen
 * module. HistorieeintragHinzufügen writes a new entry at once and appends it to historyliste,
 * while Historylistefüllen reads the stored entries with user names. Speichern writes back a
 * single column, either Jahr or Aktualisierungsdatum. The static BilanzUndGuVZuordnen does not use
 * the instance: it fills three empty trailing columns of a semicolon-separated account file from a
 * reference file by account number range and writes the result to a new file.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using WindowsControlLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary;
using Tools;
using Tools.Basis;
using WindowsControlLibrary.Base;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Änderungsverfolgung;

using System.Collections.Generic;
using Permissions=System.Security.Permissions;
using System.Data.SqlTypes;
using System.IO;
using System.Text;

namespace FiBuModul.Sachkonto
{
	public class SKRAktualisierung
	{
        /// <summary>
        /// Both HistorieeintragHinzufügen and Historylistefüllen append to this list and neither
        /// clears it, so filling it twice duplicates the entries.
        /// </summary>
        public List<Historyeintrag> historyliste = new List<Historyeintrag>();

		private User user            = null;
		private DbConnection dbConn  = null;
		/// <summary>
		/// Scratch slot reused while building each entry and reset to null after it.
		/// </summary>
		private Historyeintrag historieeintrag = null;

		private int id                       = 0;
		private int jahr                     = 0;
		private string bezeichnung           = null;
        private ZephirDate aktualisierungsdatum = null;

		public SKRAktualisierung() 
		{
            user = User.Current;
            dbConn = user.Datenbankverbindung;
		}		
		
		public SKRAktualisierung(int ID)
		{
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            // id is set here rather than in Laden(int), which does not read the id column.
            id = ID;
			this.Laden(id);
		}

        /* Schlüssel ist hier das Jahr des Aktualisierungsstands und Nummer ist
         * eine laufende Nummer, weil es mehrere Anpassungen pro Jahr geben kann. 
         */
        public SKRAktualisierung(string Jahr, int Nummer)
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            // Convert.ToInt32 gives 0 for a null string and throws FormatException for non-numeric
            // text. Laden then sets ID only if a matching row is found; otherwise it stays 0.
            jahr = Convert.ToInt32(Jahr);
            this.Laden(Nummer,jahr);
        }
        public ZephirDate Aktualisierungsdatum
        {
            get { return aktualisierungsdatum; }
            set { this.aktualisierungsdatum = value; }
        }
		public int ID
		{
			get { return id; }
			set { this.id = value; }
		}
		public int Jahr
		{
			get { return jahr; }
			set { this.jahr = value; }
		}
		public string Bezeichnung
		{
			get { return bezeichnung; }
			set { this.bezeichnung = value; }
		}


        /* Fuegt der Datenbank einen Historieeintrag hinzu
        */
		public void HistorieeintragHinzufügen(int Userid,ZephirDate Änderungsdatum,string Feld,string Wert) 
		{
			try 
			{
                // The entry is stored under this.id, so ID must refer to the saved update before
                // this is called.
                historieeintrag = new Historyeintrag(Userid,Änderungsdatum,Feld,Wert);
                historieeintrag.Speichern(this.id);
                this.historyliste.Add(historieeintrag);
                historieeintrag = null;
			} 
			catch(Exception ex) 
			{
				throw new ApplicationException(ex.Message);
			}
		}

		public void Historylistefüllen() 
		{
			try 
			{
                // Entries are joined by module and record ID; an entry whose user has no row in
                // the user table is dropped by the inner join.
                using (IDataReaderEx subreader = dbConn.getResultReaderEx(" SELECT h.HistoryID,h.userid, h.dateZeit, h.aFeld, h.aWert, u.aUsername FROM skraktualisierung s" +
                    string.Format(" JOIN history h ON h.eHistoryModul = {0} AND h.DatensatzID = s.id", HistoryModul.Sachkontenrahmen.ID) + 
                    " JOIN user u ON u.UserID=h.userid WHERE s.id="+ this.id.ToString())) 
				{
					while(subreader.Read())
					{
                        historieeintrag = new Historyeintrag();
                        historieeintrag.userid = subreader.GetInt32("userid");
                        historieeintrag.datum = subreader.GetZephirDate("dateZeit");
                        historieeintrag.feld = subreader.GetString("aFeld");
                        historieeintrag.wert = subreader.GetString("aWert");
                        historieeintrag.id = subreader.GetInt32("HistoryID");
                        historieeintrag.username = subreader.GetString("aUsername");
                        this.historyliste.Add(historieeintrag);
                        historieeintrag = null;
					}
				}
			} 
			catch(Exception ex) 
			{
				throw new ApplicationException(ex.Message);
			}
		}

		public void Laden(int ID)
		{
			try 
			{
                using (IDataReaderEx subreader = dbConn.getResultReaderEx("SELECT id, Bezeichnung, Jahr, Aktualisierungsdatum FROM skraktualisierung s WHERE id =" + ID.ToString())) 
				{
                    // Only Bezeichnung and Jahr are taken from the row. ID and
                    // Aktualisierungsdatum are not set here, and with no matching row the
                    // properties keep their values.
                    while (subreader.Read())
                    {
                        this.Bezeichnung = subreader.GetString("Bezeichnung");
                        this.Jahr = subreader.GetInt32("Jahr");
                    }
				}
			} 
			catch(Exception ex) 
			{
				throw new ApplicationException(ex.Message);
			}
		}

        public void Laden(int Nummer,int Jahr)
        {
            try
            {
                // A plain text match in SQL; rows where the number is only part of a longer number
                // such as 10 or 21 are skipped below.
                using (IDataReaderEx subreader = dbConn.getResultReaderEx("SELECT id, Bezeichnung, Jahr, Aktualisierungsdatum FROM skraktualisierung s WHERE s.Jahr="+Jahr.ToString()+ " AND Bezeichnung LIKE \"%" + Nummer.ToString() + "%\""))
                {
                    // With several rows that pass the check, the last one read wins.
                    while (subreader.Read())
                    {
                        string bez = subreader.GetString("Bezeichnung");
                        if (!EnthältNummer(bez, Nummer.ToString())) continue;
                        this.ID = subreader.GetInt32("id");
                        this.Bezeichnung = bez;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// True if nummer occurs in text with no digit directly before or after it. For example,
        /// with text "Anpassung 12" and nummer "1", the only hit is at position 10 and is followed
        /// by '2', so the result is false; nummer "12" gives true. A null text gives false.
        /// </summary>
        private static bool EnthältNummer(string text, string nummer)
        {
            if (text == null) return false;
            int pos = text.IndexOf(nummer, StringComparison.Ordinal);
            while (pos >= 0)
            {
                int ende = pos + nummer.Length;
                bool vorher = pos > 0 && char.IsDigit(text[pos - 1]);
                bool nachher = ende < text.Length && char.IsDigit(text[ende]);
                if (!vorher && !nachher) return true;
                // The search resumes one character further on, so overlapping hits are tried as
                // well.
                pos = text.IndexOf(nummer, pos + 1, StringComparison.Ordinal);
            }
            return false;
        }

        public void Speichern(bool JahrAktualisieren)
		{
			try 
			{
					dbConn.BeginTransaction_OBSOLETE();
                    Parameter[] parameter = null;
                    // Only one column is written: Jahr when JahrAktualisieren is true, otherwise
                    // Aktualisierungsdatum; Bezeichnung is never saved here.
                    if (JahrAktualisieren)
                    {
                        parameter = new Parameter[]{
                        new Parameter("Jahr", this.jahr)
                            };
                    }
                    else
                    {
                        parameter = new Parameter[]{
                        new Parameter("Aktualisierungsdatum", this.aktualisierungsdatum)
                            };
                    }
                    dbConn.UpdateValues("skraktualisierung", "id=" + this.id.ToString(), parameter);
					dbConn.Commit_OBSOLETE();
			} 
			catch(Exception ex) 
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(ex.Message);  
			}
		}

        /// <summary>
        /// Both arrays hold CSV lines with a header in row 0, whose field count fixes the layout.
        /// The first two columns hold the account range from/to in the reference, or the account
        /// number in the current file; the last three are the target columns. The current lines are
        /// changed in place, so the caller's array holds the result afterwards.
        /// </summary>
        public static void BilanzUndGuVZuordnen(string[] ZeilenReferenz, string[] ZeilenAktuell, string DateipfadAktuell)
        {
            int spaltenanzahl = ZeilenReferenz[0].Split(';').Length;
            int spaltestart = spaltenanzahl - 3;
            int spalteModul = spaltenanzahl - 2;
            int spalteGuv = spaltenanzahl - 1;
            int spalteBis = 1;
            int spalteVon = 0;
            int spaltenanzahlAktuell = ZeilenAktuell[0].Split(';').Length;
            int spaltestartAktuell = spaltenanzahlAktuell - 3;
            int spalteModulAktuell = spaltenanzahlAktuell - 2;
            int spalteGuvAktuell = spaltenanzahlAktuell - 1;
            int spalteBisAktuell = 1;
            int spalteVonAktuell = 0;
            string zuordnungstart = "";
            string zuordnungModul = "";
            string zuordnungGuv = "";

            string modul = "";
            string guv = "";

            string[] spaltenreferenz;
            string[] spaltenaktuell;

            int konnummervon = -1;
            int konnummerbis = -1;
            int konummeraktuell = -1;

            bool aktualisieren = false;

            for (int i = 1; i < ZeilenAktuell.Length; i++) //Hauptdatei
            {
                spaltenaktuell = ZeilenAktuell[i].Split(';');
                string start = spaltenaktuell[spaltestartAktuell];
                modul = spaltenaktuell[spalteModulAktuell];
                guv = spaltenaktuell[spalteGuvAktuell];

                // Only rows whose last three columns are all empty are filled; a row with any of
                // them set is left as it is.
                if (!(string.IsNullOrEmpty(start) && string.IsNullOrEmpty(modul) && string.IsNullOrEmpty(guv))) continue; //zu beschickende Spalten zwingend leer

                // A non-numeric account column throws FormatException, as do non-numeric range
                // columns in the reference.
                konummeraktuell = Convert.ToInt32(spaltenaktuell[spalteVonAktuell]);
                Convert.ToInt32(spaltenaktuell[spalteBisAktuell]);

                for (int j = 1; j < ZeilenReferenz.Length; j++) //Referenzdatei
                {
                    spaltenreferenz = ZeilenReferenz[j].Split(';');

                    konnummervon = Convert.ToInt32(spaltenreferenz[spalteVon]);
                    konnummerbis = Convert.ToInt32(spaltenreferenz[spalteBis]);

                    // The first reference row whose inclusive range holds the account wins. For
                    // example, account 4200 matches a reference row starting 4000;4999 and takes
                    // that row's last three values.
                    if(konummeraktuell >= konnummervon && konummeraktuell <= konnummerbis) //zuordnung finden 
                    {
                        zuordnungstart = spaltenreferenz[spaltestart];//Zuordnung definitiv gefunden, Zielspalttenwerte holen
                        zuordnungModul = spaltenreferenz[spalteModul];
                        zuordnungGuv = spaltenreferenz[spalteGuv];
                        spaltenaktuell[spaltestartAktuell] = zuordnungstart;//aktuelle Hauptdattei mit werden im zwischenspeicher aktualisieren
                        spaltenaktuell[spalteModulAktuell] = zuordnungModul;
                        spaltenaktuell[spalteGuvAktuell] = zuordnungGuv;                           
                        ZeilenAktuell[i] = string.Join(";", spaltenaktuell);
                        // Either way the inner loop ends after the first match; the flag only
                        // records that at least one row was filled.
                        if(aktualisieren) break; //diese schleife brechen aber die äussere schleife noch durchlaufen lassen
                        aktualisieren = true;
                        break;//beide diese äussere schleife mit der nächsten Zeile der Hauptdatei fortsetzen
                    }
                }
            }
            // Nothing is written when no row was filled.
            if (aktualisieren)
            {
                // Every ".csv" in the path is replaced, so konten.csv becomes
                // konten_BilanzGuv.csv; a path without ".csv" stays unchanged and that file is
                // overwritten. The whole array, header included, is written as UTF-8.
                DateipfadAktuell = DateipfadAktuell.Replace(".csv", "_BilanzGuv.csv");
                using (StreamWriter sr = new StreamWriter(DateipfadAktuell, false, Encoding.UTF8))
                {
                    for (int i = 0; i < ZeilenAktuell.Length; i++)
                        sr.WriteLine(ZeilenAktuell[i]);
                    sr.Close();
                }                
            }
        }
	}
}
