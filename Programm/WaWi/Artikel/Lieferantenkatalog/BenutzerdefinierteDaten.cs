using System;
using System.Collections;
using System.Windows.Forms;

using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WaWi.Artikel.Lieferantenkatalog
{
	/// <summary>
	/// Holds the import formats of supplier catalogue files. The constructor loads every format
	/// into Dateinamen; Lade_Datei then selects one format, and its records, record types and
	/// references fill Sätze, Satztypen and Verweise.
	/// </summary>
	public class BenutzerdefinierteDaten
	{
		DbConnection						dbConn;
		public User							user;
		public System.Collections.ArrayList	Dateinamen	=new ArrayList();
		public System.Collections.ArrayList	Sätze		=new ArrayList();
		public System.Collections.ArrayList	Satztypen	=new ArrayList();
		public System.Collections.ArrayList	Verweise	=new ArrayList();
		/// <summary>
		/// Set only by Lade_Datei. Insert_Satz, Insert_Satztyp, Insert_Verweis and
		/// Update_Datei(Dateiname) all use it, so Lade_Datei must run before any of them, or they
		/// act on the default ID 0.
		/// </summary>
		int dateinameID;
		public BenutzerdefinierteDaten(User User)
		{
			dbConn	=User.Datenbankverbindung;
			// Runs once per instance. Formats added or deleted later do not appear in Dateinamen
			// until a new instance is created.
			using (DataReaderEx reader=dbConn.getResultReaderEx("SELECT * FROM BenutzerdefinierteNorm_Dateiname d"))
			{
				while (reader.Read())
				{
					Dateinamen.Add(new Dateiname(reader.GetString("aDateiname"),reader.GetInt32("DateinameID"),reader.GetChar("aTrennzeichen"),reader.GetBoolean("bPreisformat"),reader.GetBoolean("bRabattformat"),reader.GetBoolean("bSatztypen")));
				}
			}

		}
		/// <summary>
		/// Returns the format chosen by the last Lade_Datei call, not a value read from Dateinamen.
		/// </summary>
		public int ID {get{return(dateinameID);}}

		/// <summary>
		/// löscht die Datei mit der übergebenen DateinameID samt Sätzen, Satztypen und Verweisen aus der Datenbank.
		/// </summary>
		public void Delete_Datei(int DateinameID)
		{
			try
			{
				// All four deletes share one transaction, so a format is removed either with all
				// its parts or not at all.
				dbConn.BeginTransaction_OBSOLETE();

				// References, records and record types are deleted before the format row itself.
				// If the table has foreign keys, removing the format row first would be refused
				// while its parts still point to it.
				dbConn.nonquery("DELETE FROM benutzerdefiniertenorm_verweise"	+"  WHERE\tDateinameID = "		+DateinameID.ToString());
				dbConn.nonquery("DELETE FROM benutzerdefiniertenorm_saetze"		+"\t  WHERE\tDateinameID = "		+DateinameID.ToString());
				dbConn.nonquery("DELETE FROM benutzerdefiniertenorm_satztypen"	+" WHERE DateinameID = "	+DateinameID.ToString());
				dbConn.nonquery("DELETE FROM benutzerdefiniertenorm_dateiname"	+" WHERE DateinameID = "	+DateinameID.ToString());
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				// "throw ex" resets the stack trace to this line. The rollback above must happen
				// before the exception leaves the method.
				throw(ex);
			}
		}
		/// <summary>
		/// löscht den Satz mit der übergebenen SatzID aus der Datenbank.
		/// </summary>
		public void Delete_Satz(int SatzID)
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.nonquery("DELETE FROM benutzerdefiniertenorm_saetze WHERE SatzID = "+SatzID.ToString());
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}
		/// <summary>
		/// löscht den Satztyp mit der übergebenen SatztypID aus der Datenbank.
		/// </summary>
		public void Delete_Satztyp(int SatztypID)
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.nonquery("DELETE FROM benutzerdefiniertenorm_satztypen WHERE SatztypID = "+SatztypID.ToString());
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}
		/// <summary>
		/// löscht den Verweis mit der übergebenen VerweisID aus der Datenbank.
		/// </summary>
		public void Delete_Verweis(int VerweisID)
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.nonquery("DELETE FROM benutzerdefiniertenorm_verweise WHERE VerweisID = "+VerweisID.ToString());
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}

		/// <summary>
		/// gibt als return-Wert den neuen Primary-Key für die neue Datei zurück. Neue Datei wird in Datenbank angelegt.
		/// </summary>
		public int Insert_Datei(Dateiname D)
		{
			try
			{
				// This call opens no transaction of its own. The rollback in the catch block only
				// matters if the caller started one.
				return(dbConn.InsertValues_ID("benutzerdefiniertenorm_dateiname",
					new Parameter("aDateiname",D.Name),
					new Parameter("aTrennzeichen",D.Trennzeichen),
					new Parameter("bPreisformat",D.Preisformat),
					new Parameter("bRabattformat",D.Rabattformat),
					new Parameter("bSatztypen",D.Satztypen)
					));
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}
		/// <summary>
		/// gibt als return-Wert den neuen Primary-Key für die neue Datei zurück. Neue Datei wird in Datenbank angelegt.
		/// </summary>
		public int Insert_Datei(string Name, char Trennzeichen, bool Preisformat, bool Rabattformat, bool Satztypen)
		{
			try
			{
				return(dbConn.InsertValues_ID("benutzerdefiniertenorm_dateiname",
					new Parameter("aDateiname",Name),
					new Parameter("aTrennzeichen",Trennzeichen),
					new Parameter("bPreisformat",Preisformat),
					new Parameter("bRabattformat",Rabattformat),
					new Parameter("bSatztypen",Satztypen)
					));
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}
		/// <summary>
		/// gibt als return-Wert den neuen Primary-Key für den neuen Satz zurück. Neuer Satz wird in Datenbank angelegt.
		/// </summary>
		public int Insert_Satz(string Satz, bool Verwendet)
		{
			try
			{
				// The record is attached to the format set by the last Lade_Datei call, not to a
				// format passed in as a parameter.
				return(dbConn.InsertValues_ID("benutzerdefiniertenorm_saetze",
					new Parameter("bVorkommen",Verwendet),
					new Parameter("aSatz",Satz),
					new Parameter("DateinameID",dateinameID)
					));
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}
		/// <summary>
		/// gibt als return-Wert den neuen Primary-Key für den neuen Satztyp zurück. Neuer Satztyp wird in Datenbank angelegt.
		/// </summary>
		public int Insert_Satztyp(string Satztyp, string Information)
		{
			// An empty text is stored as NULL, so "no information" is always kept as NULL and
			// never as an empty string. Update_Satztyp does the same.
			if (Information=="") {Information=null;}
			try
			{
				return(dbConn.InsertValues_ID("benutzerdefiniertenorm_satztypen",
					new Parameter("aSatztyp",Satztyp),
					new Parameter("aInformation",Information),
					new Parameter("DateinameID",dateinameID)
					));
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}
		/// <summary>
		/// gibt als return-Wert den neuen Primary-Key für den neuen Verweis zurück. Neuer Verweis wird in Datenbank angelegt.
		/// </summary>
		public int Insert_Verweis(string VerweisAuf)
		{
			try
			{
				return(dbConn.InsertValues_ID("benutzerdefiniertenorm_verweise",
					new Parameter("aVerweisAuf",VerweisAuf),
					new Parameter("DateinameID",dateinameID)
					));
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}
		/// <summary>
		/// aktualisiert die geladene Datei in der Datenbank.
		/// </summary>
		public void Update_Datei(Dateiname D)
		{
			try
			{
				// Writes to the loaded format (dateinameID), not to any ID that D may carry. D's
				// ID is never used here.
				dbConn.UpdateValues("benutzerdefiniertenorm_dateiname","DateinameID="+dateinameID.ToString(),
					new Parameter("aDateiname",D.Name),
					new Parameter("aTrennzeichen",D.Trennzeichen),
					new Parameter("bPreisformat",D.Preisformat),
					new Parameter("bRabattformat",D.Rabattformat),
					new Parameter("bSatztypen",D.Satztypen)
					);
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}
		/// <summary>
		/// aktualisiert den Dateinamen in der Datenbank.
		/// </summary>
		public void Update_Datei(int DateinameID, string Name)
		{
			try
			{
				// The Update_Datei overloads that take an ID change only the columns they name.
				// They work without Lade_Datei and leave Dateinamen in memory unchanged.
				dbConn.UpdateValues("benutzerdefiniertenorm_dateiname","DateinameID="+DateinameID.ToString(),
					new Parameter("aDateiname",Name)
					);
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}
		/// <summary>
		/// aktualisiert die Satztyp-Verwendung in der Datenbank.
		/// </summary>
		public void Update_Datei(int DateinameID, bool Satztypen)
		{
			try
			{
				dbConn.UpdateValues("benutzerdefiniertenorm_dateiname","DateinameID="+DateinameID.ToString(),
					new Parameter("bSatztypen",Satztypen)
					);
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}
		/// <summary>
		/// aktualisiert das Trennzeichen in der Datenbank.
		/// </summary>
		public void Update_Datei(int DateinameID, char Trennzeichen)
		{
			try
			{
				dbConn.UpdateValues("benutzerdefiniertenorm_dateiname","DateinameID="+DateinameID.ToString(),
					new Parameter("aTrennzeichen",Trennzeichen)
					);
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}
		/// <summary>
		/// aktualisiert die Preis- und Rabattformat-Einstellung in der Datenbank.
		/// </summary>
		public void Update_Datei(int DateinameID, bool Preisformat, bool Rabattformat)
		{
			try
			{
				// Only the two format flags are written. The name, separator and record-type
				// setting stay as they are.
				dbConn.UpdateValues("benutzerdefiniertenorm_dateiname","DateinameID="+DateinameID.ToString(),
					new Parameter("bRabattformat",Rabattformat),
					new Parameter("bPreisformat",Preisformat)
					);
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}
		/// <summary>
		/// aktualisiert den Satz in der Datenbank.
		/// </summary>
		public void Update_Satz(int SatzID, string Satz, bool Verwendet)
		{
			try
			{
				dbConn.UpdateValues("benutzerdefiniertenorm_saetze","SatzID="+SatzID.ToString(),
					new Parameter("aSatz",Satz),
					new Parameter("bVorkommen",Verwendet)
					);
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}
		/// <summary>
		/// aktualisiert den Satztyp in der Datenbank.
		/// </summary>
		public void Update_Satztyp(int SatztypID,string Satztyp, string Information)
		{
			if (Information=="") {Information=null;}
			try
			{
				dbConn.UpdateValues("benutzerdefiniertenorm_satztypen","SatztypID="+SatztypID.ToString(),
					new Parameter("aSatztyp",Satztyp),
					new Parameter("aInformation",Information)
					);
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}
		/// <summary>
		/// aktualisiert die Verweise in der Datenbank.
		/// </summary>
		public void Update_Verweis(int VerweisID, string VerweisAuf)
		{
			try
			{
				dbConn.UpdateValues("benutzerdefiniertenorm_verweise","VerweisID="+VerweisID.ToString(),
					new Parameter("aVerweisAuf",VerweisAuf)
					);
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw(ex);
			}
		}

		/// <summary>
		/// lädt die Definitionen anhand der übergebenen DateinameID.
		/// </summary>
		public void Lade_Datei(int DateinameID)
		{
			// The ID is set before the three loads because each of them builds its query from it.
			this.dateinameID=DateinameID;
			Lade_Sätze();
			Lade_Satztypen();
			Lade_Verweise();
		}
		/// <summary>
		/// ladet die Sätze aus der Tabelle benutzerdefiniertenorm_saetze anhand der dateinameID
		/// </summary>
		private void Lade_Sätze()
		{
			// Clearing first lets repeated Lade_Datei calls replace the old contents instead of
			// adding to them. The same applies to Satztypen and Verweise.
			Sätze.Clear();
			using (DataReaderEx reader=dbConn.getResultReaderEx(
				"SELECT bs.SatzID, bs.bVorkommen,bs.aSatz FROM BenutzerdefinierteNorm_Saetze bs WHERE bs.DateinameID =" +dateinameID.ToString()))
			{
				while (reader.Read())
				{
					Sätze.Add(new DatenSatz(reader.GetString("aSatz"), reader.GetBoolean("bVorkommen"),reader.GetInt32("SatzID")));
				}
			}

		}
		/// <summary>
		/// lädt die Satztypen aus der Tabelle benutzerdefiniertenorm_satztypen anhand der dateinameID
		/// </summary>
		private void Lade_Satztypen()
		{
			Satztypen.Clear();
			using (DataReaderEx reader=dbConn.getResultReaderEx(
				"SELECT bs.SatztypID,bs.aSatztyp, bs.aInformation FROM BenutzerdefinierteNorm_Satztypen bs WHERE bs.DateinameID =" +dateinameID.ToString()))
			{
				while (reader.Read())
				{
					// aInformation may be NULL, since the insert and update methods store empty
					// text that way. How GetString handles NULL depends on DataReaderEx.
					Satztypen.Add(new DatenSatztyp(reader.GetString("aSatztyp"), reader.GetString("aInformation"),reader.GetInt32("SatztypID")));
				}
			}
		}
		/// <summary>
		/// lädt die Verweise aus der Tabelle benutzerdefiniertenorm_Verweise anhand der dateinameID
		/// </summary>
		private void Lade_Verweise()
		{
			Verweise.Clear();
			using (DataReaderEx reader=dbConn.getResultReaderEx(
				"SELECT v.VerweisID,v.aVerweisAuf FROM BenutzerdefinierteNorm_Verweise v WHERE v.DateinameID =" +dateinameID.ToString()))
			{
				while (reader.Read())
				{
					Verweise.Add(new DatenVerweis(reader.GetString("aVerweisAuf"),reader.GetInt32("VerweisID")));
				}
			}
		}
	}
}
