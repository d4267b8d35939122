/*
 * Holds one row of the datevbewegungsdaten table in memory. A record is either new (built with
 * defaults or copied from another record) or loaded by its key through Load. Setters store values
 * on the fields; the Umsatz setter also derives the debit/credit and sign markers, and the two
 * Belegfeld setters filter their text. Edits to an existing row go through a DataRowLocker:
 * QueryEditmode or AktiviereEditiermodus takes the lock and reloads, Save inserts or updates
 * inside a transaction, and Discard or LeaveEditmode releases the lock. Static helpers check field
 * lengths and required fields, and mark exported rows and their linked records as ausgelagert in
 * one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;



namespace Datev
{
	public class DatevBewegungsdaten: DatabaseLibrary.Base.ILockableDatensatz
	{

		private User user;
		private DbConnection dbConn;
		/// <summary>
		/// Row lock for an existing record. Only the ID constructor creates it, so on a new or
		/// copied record it stays null, and LeaveEditmode checks for that.
		/// </summary>
		private DataRowLocker rowVersionInfo;

		private ZephirDate datum;
		private ZephirDate datumFälligkeit;
		private ZephirDate datumLeistung;
		private ZephirDate datumSteuerPeriode;
		private ZephirDate datumExport;
		
		private DatevSchema typ;
		
		private bool ausgelagert;
		private bool festschreibekennzeichen;
		private bool isDeleted;
		private bool isNew;
		private bool isModified;

		private decimal basisWährungsBetrag;
		private decimal euSteuersatz;
		private decimal kostMenge;
		private decimal skonto;
		private decimal umsatz;
		private decimal währungsKurs;
		
		private int belegID;
		private int buchungID;
		private int buchungsschlüssel;
		private int buchungVorgangID;
		/// <summary>
		/// Dates as stored in the table: integers packed by ZephirDate, with 0 for no date. Load
		/// fills them from the row, and Save recomputes them from the ZephirDate fields before
		/// writing.
		/// </summary>
		private int datedatum;
		private int dateFälligkeitsdatum;
		private int dateLeistungsdatum;
		private int dateSteuerPeriodeDatum;
		private int gegenkontoID;
		private int id;
		private int kontoID;
		private int periodenID;
		private int splitbuchung;
		private int stapelkennzeichen;

		private long gegenkonto;
		private long konto;
		
		private string belegFeld1;
		private string belegFeld2;
		private string beleglink;
		private string buchungstext;
		private string kost1;
		private string kost2;
		/// <summary>
		/// The parameterless constructor overwrites this initial "S" with an empty string.
		/// Afterwards only the Umsatz setter and Load set it again.
		/// </summary>
		private string sollhabenkennzeichen = "S";
		private string umsatzKZ = "+";
		private string ustIDNr;
		private string währungsKZBasiswährung;
		private string währungsKZUmsatz;

		/// <summary>
		/// Builds a record not yet in the database. IsNew and Modified are true, and id stays 0, so
		/// Save inserts. The booking date is the connection's current date; the other dates and the
		/// export date are null.
		/// </summary>
		public DatevBewegungsdaten()
		{
			user = User.Current;
			dbConn = user.Datenbankverbindung;
			
			umsatz = 0;
			buchungsschlüssel = 0;
			gegenkonto = 0;
			gegenkontoID = 0;
			belegFeld1 = "";
			belegFeld2 = "";
			beleglink = "";
			
			datum = new ZephirDate(dbConn.GetDate());
			datumFälligkeit = null;
			datumLeistung = null;
			datumSteuerPeriode = null;
			
			periodenID = 0;
			konto = 0;
			kontoID = 0;
			
			kost1 = "";
			kost2 = "";
			kostMenge = 0;
			
			skonto = 0;
			buchungstext = "";
			ustIDNr = "";
			euSteuersatz = 0;
			währungsKZUmsatz = "";
			basisWährungsBetrag = 0;
			währungsKZBasiswährung = "";
			währungsKurs = 0;
			festschreibekennzeichen = true;
			
			sollhabenkennzeichen = "";
			belegID = 0;
			buchungID = 0;
			buchungVorgangID = 0;
			stapelkennzeichen = 0;
			splitbuchung = 0;
			typ = DatevSchema.Bewegungsdaten;
			ausgelagert = false;
			datumExport = null;
			isNew = true;
			isModified = true;
		}

		/// <summary>
		/// Loads an existing record by key. The locker is created first with this id, and Load
		/// throws an ApplicationException when no row matches.
		/// </summary>
		public DatevBewegungsdaten(int ID)
		{
			user = User.Current;
			dbConn = user.Datenbankverbindung;
			
			id = ID;
			rowVersionInfo = CreateDataRowLocker();
			
            Load();
		}

		/// <summary>
		/// Copies the booking content of another record into a new one. The id, lock and IsNew
		/// state come from this(), and fields not assigned here keep those defaults. Umsatz goes
		/// through its setter, so Sollhabenkennzeichen and Umsatzkennzeichen are derived from the
		/// copied amount rather than copied.
		/// </summary>
		public DatevBewegungsdaten(DatevBewegungsdaten Datensatz) : this()
		{
			Typ = Datensatz.Typ;
			Datum = Datensatz.Datum;
			Belegfeld1 = Datensatz.Belegfeld1;
			Belegfeld2 = Datensatz.Belegfeld2;
			Beleglink = Datensatz.Beleglink;
			PeriodenID = Datensatz.PeriodenID;
			DatumLeistung = Datensatz.DatumLeistung;
			DatumSteuerPeriode = Datensatz.DatumSteuerPeriode;
			WährungsKZUmsatz = Datensatz.WährungsKZUmsatz;
			Skonto = Datensatz.Skonto;
			Buchungstext = Datensatz.Buchungstext;
			Konto = Datensatz.Konto;
			KontoID = Datensatz.KontoID;
			Gegenkonto = Datensatz.Gegenkonto;
			GegenkontoID = Datensatz.GegenkontoID;
			Umsatz = Datensatz.Umsatz;
			KOST1 = Datensatz.KOST1;
			KOSTMenge = Datensatz.KOSTMenge;
			KOST2 = Datensatz.KOST2;
			Buchungsschlüssel = Datensatz.Buchungsschlüssel;
			Splitbuchung = Datensatz.Splitbuchung;
			BuchungID = Datensatz.BuchungID;
			datumExport = Datensatz.DatumExport;
		}

		#region Properties

		public ZephirDate Datum
		{
			get {return datum;}
			set {datum = value;}
		}

		public ZephirDate DatumExport
		{
			get {return datumExport;}
			set {datumExport = value;}
		}
		
		public ZephirDate DatumFälligkeit
		{
			get {return datumFälligkeit;}
			set {datumFälligkeit = value;}
		}
		
		public ZephirDate DatumLeistung
		{
			get {return datumLeistung;}
			set {datumLeistung = value;}
		}
		
		public ZephirDate DatumSteuerPeriode
		{
			get {return datumSteuerPeriode;}
			set {datumSteuerPeriode = value;}
		}
		
		public DatevSchema Typ
		{
			get {return typ;}
			set {typ = value;}
		}
		
		public bool Ausgelagert
		{
			get {return ausgelagert;}
			set {ausgelagert = value;}
		}

		/// <summary>
		/// Taken from the row lock, which exists only for records loaded by ID.
		/// </summary>
		public bool Editiermodus
		{
			get {return rowVersionInfo.Editiermodus;}
		}

		public bool Festschreibekennzeichen
		{
			get {return festschreibekennzeichen;}
			set {festschreibekennzeichen = value;}
		}
		
		public bool IsDeleted
		{
			get {return isDeleted;}
		}
		
		public bool IsNew
		{
			get {return isNew;}
		}
		
		public bool Modified
		{
			get {return isModified;}
		}

		public decimal Basiswährungsbetrag
		{
			get {return basisWährungsBetrag;}
			set {basisWährungsBetrag = value;}
		}
		
		public decimal EuSteuersatz
		{
			get {return euSteuersatz;}
			set {euSteuersatz = value;}
		}
		
		public decimal KOSTMenge
		{
			get {return kostMenge;}
			set {kostMenge = value;}
		}
		
		public decimal Skonto
		{
			get {return skonto;}
			set {skonto = value;}
		}
		
		/// <summary>
		/// Setting the amount also derives both markers from its sign: -50 gives "H" and "-", while
		/// 0 or 50 give "S" and "+". Load writes the field directly, so the markers of a loaded
		/// record come from their own columns.
		/// </summary>
		public decimal Umsatz
		{
			get {return umsatz;}
			set
			{
				umsatz = value;
				sollhabenkennzeichen = umsatz < decimal.Zero ? "H" : "S";
				umsatzKZ = umsatz < decimal.Zero ? "-" : "+";
			}
		}
		
		public decimal Währungskurs
		{
			get {return währungsKurs;}
			set {währungsKurs = value;}
		}
		
		public int BelegID
		{
			get {return belegID;}
			set {belegID = value;}
		}
		
		public int BuchungID
		{
			get {return buchungID;}
			set {buchungID = value;}
		}
		
		public int Buchungsschlüssel
		{
			get {return buchungsschlüssel;}
			set {buchungsschlüssel = value;}
		}
		
		public int BuchungVorgangID
		{
			get {return buchungVorgangID;}
			set {buchungVorgangID = value;}
		}
		
		public int Datedatum
		{
			get {return datedatum;}
			set {datedatum = value;}
		}
		
		public int DateFälligkeitsdatum
		{
			get {return dateFälligkeitsdatum;}
			set {dateFälligkeitsdatum = value;}
		}
		
		public int DateLeistungsdatum
		{
			get {return dateLeistungsdatum;}
			set {dateLeistungsdatum = value;}
		}
		
		public int DateSteuerPeriodeDatum
		{
			get {return dateSteuerPeriodeDatum;}
			set {dateSteuerPeriodeDatum = value;}
		}
		
		public int GegenkontoID
		{
			get {return gegenkontoID;}
			set {gegenkontoID = value;}
		}
		
		public int ID
		{
			get {return id;}
		}
		
		public int KontoID
		{
			get {return kontoID;}
			set {kontoID = value;}
		}
		
		public int PeriodenID
		{
			get {return periodenID;}
			set {periodenID = value;}
		}
		
		public int Splitbuchung
		{
			get {return splitbuchung;}
			set {splitbuchung = value;}
		}
		
		public int Stapelkennzeichen
		{
			get {return stapelkennzeichen;}
			set {stapelkennzeichen = value;}
		}

		public long Gegenkonto
		{
			get {return gegenkonto;}
			set {gegenkonto = value;}
		}
		
		public long Konto
		{
			get {return konto;}
			set {konto = value;}
		}

		/// <summary>
		/// The value passes through FeldPrüfen, so text containing any disallowed character is
		/// stored as an empty string rather than trimmed.
		/// </summary>
		public string Belegfeld1
		{
			get {return belegFeld1;}
			set {belegFeld1 = FeldPrüfen(value);}
		}
		
		public string Belegfeld2
		{
			get {return belegFeld2;}
			set {belegFeld2 = FeldPrüfen(value);}
		}

		public string Beleglink
		{
			get {return beleglink;}
			set {beleglink = value;}
		}
		
		public string Buchungstext
		{
			get {return buchungstext;}
			set {buchungstext = value;}
		}

		public string KOST1
		{
			get {return kost1;}
			set {kost1 = value;}
		}
		
		public string KOST2
		{
			get {return kost2;}
			set {kost2 = value;}
		}
		
		/// <summary>
		/// Read-only; it changes only through the Umsatz setter or through Load.
		/// </summary>
		public string Sollhabenkennzeichen
		{
			get {return sollhabenkennzeichen;}
		}
		
		public string Umsatzkennzeichen
		{
			get {return umsatzKZ;}
		}
		
		public string UStIDNummer
		{
			get {return ustIDNr;}
			set {ustIDNr = value;}
		}
		
		public string WährungsKZBasiswährung
		{
			get {return währungsKZBasiswährung;}
			set {währungsKZBasiswährung = value;}
		}
		
		public string WährungsKZUmsatz
		{
			get {return währungsKZUmsatz;}
			set {währungsKZUmsatz = value;}
		}

		#endregion
		
		#region Methoden

		/// <summary>
		/// Tries to take the row lock. On success the record is reloaded, so the fields match the
		/// stored row before editing begins, and true is returned. If another user holds the lock,
		/// the EditmodeFailedException becomes an ApplicationException naming that user. Same logic
		/// as QueryEditmode.
		/// </summary>
		public bool AktiviereEditiermodus()
		{
			try
			{
				if (rowVersionInfo.QueryEditmode())
				{
					Load();
					return true;
				}
				return false;
			}
			catch (EditmodeFailedException ex)
			{
				throw new ApplicationException(
					Sprachtools.Translate("Diese Datevbewegungsdaten können nicht bearbeitet werden da sie bereits von {0} bearbeitet werden.",
					new object[] { ex.User.VollName }));
			}
		}
		
		private DataRowLocker CreateDataRowLocker()
		{
			return new DataRowLocker(user, "datevbewegungsdaten", "DatevBewegungsdatenID", id);
		}

		/// <summary>
		/// Takes the edit lock, then deletes the row by id. Any exception from either step,
		/// including a lock held by someone else, is replaced by the message that the record is
		/// still in use. The flags change only after the delete succeeded.
		/// </summary>
		public void Delete()
		{
			try
			{
				QueryEditmode();
				dbConn.DeleteRow("datevbewegungsdaten", "DatevBewegungsdatenID=" + id.ToString());
				isDeleted = true;
				isModified = false;
			}
			catch (Exception)
			{
				throw new ApplicationException(
				Sprachtools.Translate("Diese Datevbewegungsdaten können nicht gelöscht werden, da sie noch verwendet werden."));
			}
		}

		/// <summary>
		/// Returns Str unchanged when every character is a letter a–z or A–Z, a digit, or one of
		/// the listed symbol codes. As soon as one character falls outside these, it returns an
		/// empty string for the whole text. For example, "RE1001" is kept, while "RE 1001" becomes
		/// "" because of the space. Str must not be null, since its Length is read.
		/// </summary>
		private string FeldPrüfen(string Str)
		{
			for (int i = 0; i < Str.Length; i++)
			{
				if (Str[i]< 97 || Str[i] > 122)
				{
					if (Str[i] < 65 || Str[i] > 90)
					{
						if (Str[i] < 48 || Str[i] > 57)
						{
							if (Str[i] != 36 && Str[i] != 37 && Str[i] != 38 && Str[i] != 42 && Str[i] != 38 && Str[i] != 42 && Str[i] != 43 && Str[i] != 45 && Str[i] != 47)
							{
								return "";
							}
						}
					}
				}
			}
			return Str;	
		}
		
		/// <summary>
		/// Releases the row lock if one exists; for a record without a locker it does nothing.
		/// </summary>
		public void LeaveEditmode()
		{
			if (rowVersionInfo != null)
				rowVersionInfo.LeaveEditmode();
		}

		/// <summary>
		/// Reads the row for id and overwrites the fields from it. Fields change only after a row
		/// was found. Nullable ID columns come back as 0 when empty.
		/// </summary>
		private void Load()
		{
			string commandstr = @"SELECT * FROM datevbewegungsdaten WHERE DatevBewegungsdatenID=" + id.ToString();
			using (IDataReaderEx reader = dbConn.getResultReaderEx(commandstr))
			{
				if (!reader.Read())
					throw new ApplicationException(Sprachtools.Translate("Die gewünschten Datevbewegungsdaten konnten nicht gefunden werden."));
				umsatzKZ = reader.GetString("aUmsatzKennzeichen");
				umsatz = reader.GetDecimal("fpUmsatz");
				buchungsschlüssel = reader.GetInt32("Buchungsschluessel");
				gegenkonto = reader.GetInt64("Gegenkonto");
				gegenkontoID = reader.GetNullsafeInt("GegenkontoID", 0);
				belegFeld1 = reader.GetString("aBelegfeld1");
				belegFeld2 = reader.GetString("aBelegfeld2");
				beleglink = reader.GetNullsafeString("aBeleglink");
				datedatum = reader.GetInt32("dateDatum");
				// A stored 0 means "no date" and becomes null. Any other value is split by
				// IntToZephirDateParameter into year, month and day, in that order, for the
				// DateTime constructor.
				if(datedatum == 0)
					datum = null;
				else
				{
					int[] datumTeile = ZephirDate.IntToZephirDateParameter(datedatum);
					datum = new ZephirDate(new DateTime(datumTeile[0],datumTeile[1],datumTeile[2]));
				}
				
				dateFälligkeitsdatum = reader.GetInt32("dateFaellig");
				if(dateFälligkeitsdatum == 0)
					datumFälligkeit = null;
				else
				{
					int[] datumFälligkeitTeile = ZephirDate.IntToZephirDateParameter(dateFälligkeitsdatum);
					datumFälligkeit = new ZephirDate(new DateTime(datumFälligkeitTeile[0],datumFälligkeitTeile[1],datumFälligkeitTeile[2]));
				}
				
				dateLeistungsdatum = reader.GetInt32("dateLeistungsDatum");
				if(dateLeistungsdatum == 0)
					datumLeistung = null;
				else
				{
					int[] datumLeistungTeile = ZephirDate.IntToZephirDateParameter(dateLeistungsdatum);
					datumLeistung = new ZephirDate(new DateTime(datumLeistungTeile[0],datumLeistungTeile[1],datumLeistungTeile[2]));
				}
				
				dateSteuerPeriodeDatum = reader.GetInt32("dateSteuerPeriodeDatum");
				if(dateSteuerPeriodeDatum == 0)
					datumSteuerPeriode = null;
				else
				{
					int[] datumSteuerPeridoeTeile = ZephirDate.IntToZephirDateParameter(dateSteuerPeriodeDatum);
					datumSteuerPeriode = new ZephirDate(new DateTime(datumSteuerPeridoeTeile[0],datumSteuerPeridoeTeile[1],datumSteuerPeridoeTeile[2]));
				}
				
				periodenID = reader.GetNullsafeInt("PeriodeID", 0);
				konto = reader.GetInt64("Konto");
				kontoID = reader.GetNullsafeInt("KontoID", 0);
				kost1 = reader.GetString("KOST1");
				kost2 = reader.GetString("KOST2");
				kostMenge = reader.GetDecimal("fpKOSTMenge");
				skonto = reader.GetDecimal("fpSkonto");
				buchungstext = reader.GetString("aBuchungstext");
				ustIDNr = reader.GetString("aUStIdentifikationsNr");
				euSteuersatz = reader.GetDecimal("fpEUSteuersatz");
				währungsKZUmsatz = reader.GetString("aWaehrungsKZUmsatz");
				basisWährungsBetrag = reader.GetDecimal("fpBasiswaehrungsBetrag");
				währungsKZBasiswährung = reader.GetString("aWaehrungsKZBasiswaehrung");
				währungsKurs = reader.GetDecimal("fpWaehrungskurs");
				// The stored integer is mapped back to a DatevSchema through GetByID.
				typ = DatevSchema.GetByID(reader.GetInt32("eDatenTyp"));
				ausgelagert = reader.GetBoolean("bAusgelagert");
				sollhabenkennzeichen = reader.GetString("sollhabenkennzeichen");
				belegID = reader.GetInt32("belegID");
				buchungID = reader.GetInt32("buchungID");
				buchungVorgangID = reader.GetInt32("BuchungVorgangID");
				stapelkennzeichen = reader.GetInt32("eStapelKennzeichen");
				splitbuchung = reader.GetInt32("eSplitbuchung");
				festschreibekennzeichen = reader.GetBoolean("bFestschreibekennzeichen");
				// The export timestamp may be empty in the table and then becomes a null
				// ZephirDate.
				DateTime? export = reader.GetNullableDateTime("dateExport");
				datumExport = export.HasValue ? (ZephirDate)export.Value : null;
			}
		}

		/// <summary>
		/// Same logic as AktiviereEditiermodus. Delete calls it to take the lock before removing
		/// the row.
		/// </summary>
		public bool QueryEditmode()
		{
			try
			{
				if (rowVersionInfo.QueryEditmode())
				{
					Load();
					return true;
				}
				return false;
			}
			catch (EditmodeFailedException ex)
			{
				throw new ApplicationException(
					Sprachtools.Translate("Diese Datevbewegungsdaten können nicht bearbeitet werden da sie bereits von {0} bearbeitet werden.",
					new object[] { ex.User.VollName }));
			}
		}

		/// <summary>
		/// Clears the modified flag and releases the lock without reloading, so field values
		/// changed in memory stay on the object.
		/// </summary>
		public void Discard()
		{
			isModified = false;
			LeaveEditmode();
		}
		
		/// <summary>
		/// Writes all fields in one transaction. When IsNew, it inserts and takes the new key from
		/// InsertValues_ID; otherwise it updates the row by id. IsNew and Modified are reset only
		/// after the commit. On any error the transaction is rolled back, and an
		/// ApplicationException carrying only the original message is thrown.
		/// </summary>
		public void Save()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();

				// Unlike the other dates, which become 0 when null, datum must be set here. A null
				// datum throws inside the try and leads to the rollback; PflichtFelderPrüfen
				// checks for it among the required fields.
				datedatum = ZephirDate.ZephirDateToInt(datum.Datum);
				dateFälligkeitsdatum = datumFälligkeit == null ? 0 : ZephirDate.ZephirDateToInt(datumFälligkeit.Datum);
				dateLeistungsdatum = datumLeistung == null ? 0 : ZephirDate.ZephirDateToInt(datumLeistung.Datum);
				dateSteuerPeriodeDatum = datumSteuerPeriode == null ? 0 : ZephirDate.ZephirDateToInt(datumSteuerPeriode.Datum);
				
				// Zero IDs go through DbTools.NullSafeID, and Load reads an empty ID column back
				// as 0, so an unset ID stays 0 across a save and reload.
				Parameter[] param = new Parameter[]
				{
					new Parameter("bAusgelagert", ausgelagert),
					new Parameter("bFestschreibekennzeichen", festschreibekennzeichen),
					new Parameter("eDatenTyp", typ),
					new Parameter("aUmsatzKennzeichen", umsatzKZ),
					new Parameter("fpUmsatz", umsatz),
					new Parameter("Buchungsschluessel", buchungsschlüssel),
					new Parameter("Gegenkonto", gegenkonto),
					new Parameter("GegenkontoID", DbTools.NullSafeID(gegenkontoID)),
					new Parameter("aBelegfeld1", belegFeld1),
					new Parameter("aBelegfeld2", belegFeld2),
					new Parameter("aBeleglink", DbConnection.NullsafeString(beleglink)),
					new Parameter("dateDatum", datedatum),
					new Parameter("dateFaellig", dateFälligkeitsdatum),
					new Parameter("dateLeistungsDatum", dateLeistungsdatum),
					new Parameter("dateSteuerPeriodeDatum", dateSteuerPeriodeDatum),
					new Parameter("PeriodeID", DbTools.NullSafeID(periodenID)),
					new Parameter("Konto", konto),
					new Parameter("KontoID", DbTools.NullSafeID(kontoID)),
					new Parameter("KOST1", kost1),
					new Parameter("KOST2", kost2),
					new Parameter("fpKOSTMenge", kostMenge),
					new Parameter("fpSkonto", skonto),
					new Parameter("aBuchungstext", buchungstext),
					new Parameter("aUStIdentifikationsNr", ustIDNr),
					new Parameter("fpEUSteuersatz", euSteuersatz),
					new Parameter("aWaehrungsKZUmsatz", währungsKZUmsatz),
					new Parameter("fpBasiswaehrungsBetrag", basisWährungsBetrag),
					new Parameter("aWaehrungsKZBasiswaehrung", währungsKZBasiswährung),
					new Parameter("fpWaehrungskurs", währungsKurs),
					new Parameter("sollhabenkennzeichen", sollhabenkennzeichen),
					new Parameter("belegID", belegID),
					new Parameter("buchungID", buchungID),
					new Parameter("BuchungVorgangID", buchungVorgangID),
					new Parameter("eStapelKennzeichen", stapelkennzeichen),
					new Parameter("eSplitbuchung", splitbuchung),
					new Parameter("dateExport",datumExport)
				};
				
				if (isNew)
				{
					id = dbConn.InsertValues_ID("datevbewegungsdaten",param);
				} else
				{
					dbConn.UpdateValues("datevbewegungsdaten", "DatevBewegungsdatenID=" + id.ToString(),param);
				}
				
				dbConn.Commit_OBSOLETE();

				this.isNew = false;
				this.isModified = false;
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(ex.Message);
			}
		}

		/// <summary>
		/// Lets callers flag changes, since the property setters do not set isModified themselves.
		/// </summary>
		public void SetModified()
		{
			isModified = true;
		}

		/// <summary>
		/// Collects one German message line for each field longer than its limit, and returns ""
		/// when everything fits. Decimals are formatted with two decimals (six for Währungskurs)
		/// and commas removed before counting. So a minus sign counts, and so does the dot under a
		/// culture that uses one. Example: -12345678901.00 formats as "-12345678901,00" and becomes
		/// "-1234567890100", 14 characters, which exceeds 13.
		/// </summary>
		public static string FelderLängenPrüfen(DatevBewegungsdaten Bewegung)
		{
			string ret = "";
			
			if ((Bewegung.umsatz.ToString("F2").Replace(",","")).Length > 13)
				ret += "\nDer Betrag ist zu groß (max. 13 - stellig).";
			if (Bewegung.buchungsschlüssel.ToString().Length > 2)
				ret += "\nDer Buchungsschlüssel ist zu lang (max. 2 - stellig).";
			if (Bewegung.konto.ToString().Length > 9)
				ret += "\nDie Kontonummer ist zu lang (max. 9 - stellig).";
			if (Bewegung.gegenkonto.ToString().Length > 9)
				ret += "\nDie Kontonummer ist zu lang (max. 9 - stellig).";
			if (Bewegung.beleglink.Length > 210)
				ret += "\nDer Beleglink ist zu lang (max. 210 - stellig).";
			if (Bewegung.belegFeld1.Length > 12)
				ret += "\nDie Rechnungsnummer ist zu lang (max. 12 - stellig).";
			if (Bewegung.belegFeld2.Length > 12)
				ret += "\nDas Belegfeld2 ist zu lang (max. 12 - stellig).";
			if (Bewegung.KOST1.Length > 36)
				ret += "\nDie Kostenstelle-Nr. ist zu lang (max. 36 - stellig).";
			if (Bewegung.KOST2.Length > 36)
				ret += "\nDie Kostenträger-Nr. ist zu lang (max. 36 - stellig).";
			if ((Bewegung.kostMenge.ToString("F2").Replace(",","")).Length > 17)
				ret += "\nDer KOST-Mengebetrag ist zu groß (max. 17 - stellig).";
			if ((Bewegung.skonto.ToString("F2").Replace(",","")).Length > 11)
				ret += "\nDer Skontobetrag ist zu groß (max. 11 - stellig).";
			if (Bewegung.buchungstext.Length > 60)
				ret += "\nDer Buchungstext ist zu lang (max. 60 - stellig).";
			if ((Bewegung.euSteuersatz.ToString("F2").Replace(",","")).Length > 5)
				ret += "\nDer Steuersatzbetrag ist zu groß (max. 5 - stellig).";
			if (Bewegung.ustIDNr.Length > 13)
				ret += "\nDie USt-Identifikationsnummer ist zu lang (max. 13 - stellig).";
			if (Bewegung.WährungsKZBasiswährung.Length > 3)
				ret += "\nDie Währungs-KZ Basiswährung ist zu lang (max. 3 - stellig).";
			if (Bewegung.WährungsKZUmsatz.Length > 3)
				ret += "\nDie Währungs-KZ Umsatz ist zu lang (max. 3 - stellig).";
			if ((Bewegung.Währungskurs.ToString("F6").Replace(",","")).Length > 11)
				ret += "\nDer Währungskurs ist zu groß (max. 11 - stellig).";
			if ((Bewegung.basisWährungsBetrag.ToString("F2").Replace(",","")).Length > 12)
				ret += "\nDer Währungskurs ist zu groß (max. 12 - stellig).";
			
			// A non-empty result gets a closing question about saving anyway, so the whole text
			// can be shown as a confirmation prompt.
			if(ret != "")
				ret += "\n\nEin zu großer Inhalt wird auf Feldlänge gekürzt;\nNumerische Felder werden links abgeschnitten, alphanumerische Felder werden rechts abgesschnitten.\n\nWollen Sie trotzdem speichern?";
			return ret;
		}

		/// <summary>
		/// True only if Konto and Gegenkonto are positive, a date is set, the amount is nonzero and
		/// the currency code is not the empty string. A null currency code passes, since it is
		/// compared only with "".
		/// </summary>
		public static bool PflichtFelderPrüfen(DatevBewegungsdaten Bewegung)
		{
			return (Bewegung.Konto > 0 && Bewegung.gegenkonto > 0 && Bewegung.datum != null && Bewegung.umsatz != 0 && Bewegung.währungsKZUmsatz != "");
		}
		
		/// <summary>
		/// Markiert die Bewegungsdaten sowie zugehörige Belege und Buchungen als ausgelagert und setzt das Exportdatum.
		/// </summary>
		public static void Save_Ausgelagert(List<DatevBewegungsdaten> Bewegungsdaten)
		{
			// All entries share one transaction, so a failure on any entry rolls back the markings
			// of the whole list.
			try
			{
				DbConnection.Current.BeginTransaction_OBSOLETE();
				
				foreach(DatevBewegungsdaten Bewegung in Bewegungsdaten)
				{
					// The export time is read from the connection separately for each entry.
					Parameter[] param = new Parameter[]
					{
						new Parameter("bAusgelagert", true),
						new Parameter("dateExport", DbConnection.Current.GetDateTime(false))
					};
					
					// Updates go through DbConnection.Current, not through the connection held by
					// each object.
					DbConnection.Current.UpdateValues("datevbewegungsdaten", "DatevBewegungsdatenID=" + Bewegung.ID.ToString(),param);
					
					// A linked receipt is marked only when BelegID is nonzero.
					if(Bewegung.BelegID != 0)
						DbConnection.Current.UpdateValues("Einkaufbeleg","BelegID ="+Bewegung.BelegID.ToString(), new Parameter("bDatevAusgelagert", true));
					// With a BuchungID but no BuchungVorgangID, only the booking is marked. With
					// both, the buchungsvorgang rows matching the BuchungID and the booking are
					// marked. The objects in the list keep their old Ausgelagert and DatumExport
					// values.
					if(Bewegung.BuchungID != 0 && Bewegung.BuchungVorgangID == 0)
						DbConnection.Current.UpdateValues("Buchung","BuchungID ="+Bewegung.BuchungID.ToString(), new Parameter("bDatevAusgelagert", true));
					if(Bewegung.BuchungVorgangID !=0 && Bewegung.BuchungID != 0)
					{
						DbConnection.Current.UpdateValues("buchungsvorgang","BuchungID ="+Bewegung.BuchungID.ToString(), new Parameter("bDatevAusgelagert", true));
						DbConnection.Current.UpdateValues("Buchung","BuchungID ="+Bewegung.BuchungID.ToString(), new Parameter("bDatevAusgelagert", true));
					}
				}
				
				DbConnection.Current.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				DbConnection.Current.Rollback_OBSOLETE();
				throw new ApplicationException(ex.Message);
			}
		}
		#endregion
	}
}
