/*
 * Represents the DATEV setup row of the dateveinrichtung table, holding Kontonummern,
 * Beraternummer, Mandantennummer, three dates, period IDs and DokumentenPfad. Existing rows are
 * read by the ID constructor, which creates a DataRowLocker and calls Load; editing goes through
 * QueryEditmode, then Save or Discard, with LeaveEditmode releasing the lock. Dates are kept both
 * as ZephirDate objects and as integer columns, converted in Load and Save, with 0 meaning no
 * date. A static instance, filled by GetEinrichtung from row 1 and replaced on each Save, is
 * shared by all callers and is what KontonummernPrüfen checks against.
 */
using System;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;

namespace Datev
{
	/// <summary>
	/// Diese Klasse ermöglicht Zugriff und Modifikation der bisher im Arbeitsbereich vorhandenen Einstellungen.
	/// </summary>
	public class DatevEinrichtung: ILockableDatensatz
	{
		/// <summary>
		/// Process-wide cache of the setup record, set lazily by GetEinrichtung and overwritten by
		/// every successful Save, so all callers see the same instance.
		/// </summary>
		private static DatevEinrichtung	einrichtung;

		/// <summary>Kontonummer.</summary>
		private FiBuModul.Base.Kontonummern	kontoNr;

		/// <see cref="Datum"/>
		private ZephirDate	datum;

		/// <see cref="DatumBis"/>
		private ZephirDate	datumBis;

		/// <see cref="DatumVon"/>
		private ZephirDate	datumVon;

#region Eigenschaften

		/// <summary>Konto.</summary>
		public FiBuModul.Base.Kontonummern		Kontonummern
		{
			get { return kontoNr; }
			set { kontoNr = value; }
		}

		/// <summary>Datum.</summary>
		public ZephirDate		Datum
		{
			get { return datum; }
			set { datum = value; }
		}
	
		/// <summary>Datum Bis.</summary>
		public ZephirDate		DatumBis
		{
			get { return datumBis; }
			set { datumBis = value; }
		}
	
		/// <summary>Datum von.</summary>
		public ZephirDate		DatumVon
		{
			get { return datumVon; }
			set { datumVon = value; }
		}
	
		/// <summary>Ist der Datensatz im Editiermodus?</summary>
		public bool		Editiermodus
		{
			get { return rowVersionInfo.Editiermodus; }
		}

		/// <summary>Wurde der Datensatz bereits gelöscht?</summary>
		public bool		IsDeleted
		{
			get { return isDeleted; }
		}

		/// <summary>Wurde der Datensatz neu angelegt?</summary>
		public bool		IsNew
		{
			get { return isNew; }
		}

		/// <summary>Auf Änderung überprüfen.</summary>
		public bool		Modified
		{
			get { return isModified; }
		}

		/// <summary>Beraternummer.</summary>
		public int		Beraternummer
		{
			get { return beraterNr; }
			set { beraterNr = value; }
		}
	
		/// <summary>dateDatumBis.</summary>
		public int		Datedatumbis
		{
			get { return datedatumbis; }
			set { datedatumbis = value; }
		}
	
		/// <summary>dateDatumVon.</summary>
		public int		Datedatumvon
		{
			get { return datedatumvon; }
			set { datedatumvon = value; }
		}
	
		/// <summary>Die ID.</summary>
		public int		ID
		{
			get { return id; }
		}
	
		/// <summary>Mandantennummer.</summary>
		public int		Mandantennummer
		{
			get { return mandantenNr; }
			set { mandantenNr = value; }
		}
	
		/// <summary>PeriodenIDBis.</summary>
		public int		PeriodenIDBis
		{
			get { return periodenIDBis; }
			set { periodenIDBis = value; }
		}
	
		/// <summary>PeriodenIDVon.</summary>
		public int		PeriodenIDVon
		{
			get { return periodenIDVon; }
			set { periodenIDVon = value; }
		}
	
		/// <summary>Versionsnummer.</summary>
		public int		Versionsnummer
		{
			get { return versionsnummer; }
			set { versionsnummer = value; }
		}
	
		/// <summary>DatevformatKennzeichen.</summary>
		public string		Datevformatkennzeichen
		{
			get { return datevformatkennzeichen; }
			set { datevformatkennzeichen = value; }
		}
	
		/// <summary>DFVKennzeichen.</summary>
		public string		DFVKennzeichen
		{
			get { return dfvKennzeichen; }
			set { dfvKennzeichen = value; }
		}
	
		/// <summary>DokumentenPfad.</summary>
		public string		DokumentenPfad
		{
			get { return docPfad; }
			set { docPfad = value; }
		}
#endregion

		/// <summary>Beraternummer.</summary>
		private int		beraterNr;
		/// <summary>dateDatum</summary>
		private int		datedatum;
		/// <summary>dateDatumBis.</summary>
		private int     	datedatumbis;
		/// <summary>dateDatumVon.</summary>
		private int     	datedatumvon;

		/// <summary>Die ID.</summary>
		private int     	id;

		/// <summary>isDeleted.</summary>
		private bool    	isDeleted;

		/// <summary>isModified</summary>
		private bool    	isModified;
		/// <summary>isNew.</summary>
		private bool    	isNew;

		/// <summary>Mandantennummer.</summary>
		private int     	mandantenNr;

		/// <summary>PeriodenIDBis.</summary>
		private int     	periodenIDBis;

		/// <summary>PeriodenIDVon.</summary>
		private int     	periodenIDVon;

		/// <summary>Versionsnummer.</summary>
		private int     	versionsnummer;

		/// <summary>DatevformatKennzeichen.</summary>
		private string  	datevformatkennzeichen;

		/// <summary>DFVKennzeichen</summary>
		private string  	dfvKennzeichen;

		/// <summary>DokumentenPfad.</summary>
		private string  	docPfad;

		/// <summary>Der aktuelle Benutzer.</summary>
		private User    	user;

		/// <summary>Datenbankverbindung.</summary>
		private DbConnection	dbConn;

		/// <see cref="ILockableDatensatz" />
		private DataRowLocker	rowVersionInfo;
		

		/// <summary>
		/// Erstellt eine neue Einrichtung.
		/// </summary>
		public DatevEinrichtung()
		{
			// A new record is flagged new and modified and gets no DataRowLocker; QueryEditmode
			// grants editing without a lock, and after the first Save it creates one on demand.
			user = User.Current;
			dbConn = user.Datenbankverbindung;

			isNew = true;
			isModified = true;
		}

		/// <summary>
		/// Erstellt eine neue Einrichtung von der vorhandenen Einrichtung.
		/// </summary>
		/// <param name="ID">Zu ladender Datensatz.</param>
		public DatevEinrichtung(int ID)
		{
			user = User.Current;
			dbConn = user.Datenbankverbindung;

			// id must be set before the locker is created, because CreateDataRowLocker keys the
			// lock on it; Load then throws ApplicationException if no row has that ID.
			id = ID;
			rowVersionInfo = CreateDataRowLocker();
			Load();
		}

		/// <summary>
		/// Erstellt eine Instanz von DataRowLocker für Datensätze der Tabelle <c>DatevEinrichtung</c>.
		/// </summary>
		/// <returns>Ein DataRowLocker-Objekt.</returns>
		private DataRowLocker	CreateDataRowLocker()
		{
			// The lock covers the row whose DatevEinrichtungID equals the current id, so it only
			// addresses a stored row once id holds one.
			return new DataRowLocker(user, "dateveinrichtung", "DatevEinrichtungID", id);
		}

		#region ILockableDatensatz Member
		/// <see cref="IDatensatz.Delete" />
		public void Delete()
		{
			try
			{
				// Any failure of the delete, whatever its cause, is reported as the record still
				// being in use; the flags change only if DeleteRow returns normally.
				dbConn.DeleteRow("dateveinrichtung", "DatevEinrichtungID=" + id.ToString());
				isDeleted = true;
				isModified = false;
			}
			catch (Exception)
			{
				throw new ApplicationException(Sprachtools.Translate("Diese Dateveinrichtung konnte nicht gelöscht werden "
					+ "da sie noch verwendet wird."));
			}
		}

		/// <see cref="DatabaseLibrary.Base.IDatensatz.LeaveEditmode" />
		public void LeaveEditmode()
		{
			// New records have no locker, so there is nothing to release.
			if (rowVersionInfo != null)
			{
				rowVersionInfo.LeaveEditmode();
			}
		}

		/// <summary>
		/// Lädt die Datensaetze fü den aktuellen Datensatz.
		/// </summary>
		private void Load()
		{
			// The two joins against buchungsperiode add VonPeriodeID and BisPeriodeID columns; the
			// fields below read PeriodeIDVon and PeriodeIDBis from dateveinrichtung itself.
			string	cmd = "SELECT de.*, pv.PeriodeID AS VonPeriodeID, pb.PeriodeID AS BisPeriodeID "
				+ "FROM dateveinrichtung de "
				+ "LEFT JOIN buchungsperiode pv ON pv.PeriodeID=de.PeriodeIDVon LEFT JOIN buchungsperiode pb ON pb.PeriodeID=de.PeriodeIDBis "
				+ "WHERE DatevEinrichtungID=" + id.ToString();

			using (IDataReaderEx reader = dbConn.getResultReaderEx(cmd))
			{
				if (! reader.Read())
				{
					throw new ApplicationException(Sprachtools.Translate("Die gewünschte Dateveinrichtung konnte nicht gefunden werden."));
				}

				// If GetByID finds nothing for the stored eKontonummern value, the value from
				// fibuparameter row 1 is used instead.
				kontoNr = FiBuModul.Base.Kontonummern.GetByID(reader.GetInt32("eKontonummern"));
				if (kontoNr == null)
					kontoNr = FiBuModul.Base.Kontonummern.GetByID(Convert.ToInt32(dbConn.getScalar("SELECT eKontonummern FROM fibuparameter WHERE FiBuParameterID=1")));
				beraterNr = reader.GetInt32("BeraterNr");
				dfvKennzeichen = reader.GetString("aDFVKennzeichen");
				datevformatkennzeichen = reader.GetString("datevformatkz");
				versionsnummer = reader.GetInt32("versionsnummer");
				mandantenNr = reader.GetInt32("MandantenNr");

				// NULL periods are read as 0.
				periodenIDVon = reader.GetNullsafeInt("PeriodeIDVon", 0);
				periodenIDBis = reader.GetNullsafeInt("PeriodeIDBis", 0);

				// IntToZephirDateParameter splits the stored integer into year, month and day,
				// used in that order for DateTime, which throws if they form no valid date.
				datedatumvon = reader.GetInt32("dateDatumVon");
				if (datedatumvon == 0)
					datumVon = null;
				else
				{
					int[]	tmp = ZephirDate.IntToZephirDateParameter(datedatumvon);
					datumVon = new ZephirDate(new DateTime(tmp[0], tmp[1], tmp[2]));
				}
				
				datedatumbis = reader.GetInt32("dateDatumBis");
				if (datedatumbis == 0)
					datumBis = null;
				else
				{
					int[]	tmp = ZephirDate.IntToZephirDateParameter(datedatumbis);
					datumBis = new ZephirDate(new DateTime(tmp[0], tmp[1], tmp[2]));
				}
				
				// The Jahr column holds the integer for Datum and is decoded the same way as the
				// two range dates.
				datedatum = reader.GetInt32("Jahr");
				if (datedatum == 0)
					datum = null;
				else
				{
					int[]	tmp = ZephirDate.IntToZephirDateParameter(datedatum);
					datum = new ZephirDate(new DateTime(tmp[0], tmp[1], tmp[2]));
				}
				
				docPfad = reader.GetString("aDokumentenPfad");
			}
		}

		/// <see cref="DatabaseLibrary.Base.IDatensatz.QueryEditmode" />
		public bool	QueryEditmode()
		{
			try
			{
				// A new record has no stored row to lock, so it can be edited directly; a saved
				// record gets its row locker on first use.
				if (rowVersionInfo == null)
				{
					if (isNew)
						return true;
					rowVersionInfo = CreateDataRowLocker();
				}
				// When the lock is granted the record is reloaded, so editing starts from the
				// stored values rather than from fields changed since the last load.
				if (rowVersionInfo.QueryEditmode())
				{
					Load();
					return true;
				}
				return false;
			}
			catch (EditmodeFailedException exp)
			{
				// A lock held by another user surfaces as EditmodeFailedException and is rethrown
				// as ApplicationException naming that user; other exceptions pass through
				// unchanged.
				throw new ApplicationException(Sprachtools.Translate("Diese Einrichtung kann nicht bearbeitet werden "
					+ "da sie bereits von {0} bearbeitet wird.", new object[] { exp.User.VollName }));
			}
		}

		/// <see cref="DatabaseLibrary.Base.IDatensatz.Discard" />
		public void	Discard()
		{
			// Field values are not restored here; they are reloaded on the next successful
			// QueryEditmode.
			isModified = false;
			LeaveEditmode();
		}

		/// <see cref="DatabaseLibrary.Base.IDatensatz.Save" />
		public void Save()
		{
			try
			{
				// The ZephirDate fields are converted back to integers first, so values set
				// directly through the int properties are replaced by those derived from the
				// dates.
				datedatumvon = ZephirDate.ZephirDateToInt(datumVon);
				datedatumbis = ZephirDate.ZephirDateToInt(datumBis);
				datedatum = ZephirDate.ZephirDateToInt(datum);

				dbConn.BeginTransaction_OBSOLETE();

				// The same parameter set serves both insert and update; its column names must
				// match those read in Load.
				Parameter[] parameters = new Parameter[] {
					new Parameter("eKontonummern", kontoNr),
					new Parameter("BeraterNr", beraterNr),
					new Parameter("aDFVKennzeichen", dfvKennzeichen),
					new Parameter("MandantenNr", mandantenNr),
					new Parameter("dateDatumVon", datedatumvon),
					new Parameter("dateDatumBis", datedatumbis),
					new Parameter("Jahr", datedatum),
					new Parameter("aDokumentenPfad", docPfad),
					new Parameter("PeriodeIDVon", DbConnection.NullsafeInt(periodenIDVon)),
					new Parameter("PeriodeIDBis", DbConnection.NullsafeInt(periodenIDBis))
				};

				if (isNew)
				{
					// For a new row the generated key becomes id, so later updates and locks
					// address it.
					id = dbConn.InsertValues_ID("dateveinrichtung", parameters);
				}
				else
				{
					dbConn.UpdateValues("dateveinrichtung", "DatevEinrichtungID=" + id.ToString(), parameters);
				}

				dbConn.Commit_OBSOLETE();

				// Flags and the shared cache are updated only after the commit succeeded, so a
				// failed save leaves the object still new or modified.
				isNew = false;
				isModified = false;
				einrichtung = this;
			}
			catch (Exception exp)
			{
				// Any failure rolls back and is rethrown as ApplicationException carrying only the
				// original message.
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(exp.Message);
			}
		}
		#endregion

		/// <summary>
		/// Modifiziert den Aenderungs-Status.
		/// </summary>
		public void	SetModified()
		{
			// Property setters do not touch isModified, so callers mark changes through this
			// method.
			this.isModified = true;
		}

		/// <summary>
		/// Methode, die einen einzigen Datensatz aus DatevEinrichtung holt
		/// </summary>
		/// <returns>Ein DatevEinrichtung-Datensatz.</returns>
		 public static DatevEinrichtung GetEinrichtung()
		{
			// Resolves against the current user and returns the shared cached instance.
			return GetEinrichtung(User.Current);
		}

		 /// <summary>
		 /// Private Methode, die einen einzigen Datensatz aus DatevEinrichtung holt
		 /// </summary>
		 /// <param name="User">User</param>
		 /// <returns>Ein DatevEinrichtung-Datensatz.</returns>
		private static DatevEinrichtung GetEinrichtung(User User)
		{
			// The first call loads row 1 and keeps it; later calls return the cached object
			// without rereading the database until a Save replaces it. If row 1 is missing, Load
			// throws and the cache stays null.
			if (einrichtung == null)
			{
				einrichtung = new DatevEinrichtung(1);
			}
			return einrichtung;
		
		}		

		/// <summary>
		/// Prüft ob alle Konten der Transferdatei in die DatevEinrichtung passt
		/// Kontoabrechnung ist eine feste Größe, wir hier nicht gebrauchen.
		/// </summary>
		/// <param name="Typ">Stammdaten oder Bewegungsdaten</param>
		/// <returns>boolean wenn im Schema zu lange Daten gefunden werden</returns>
		public static bool KontonummernPrüfen(DatevSchema Typ)
		{
			// Requires the shared cache to be set, through GetEinrichtung or Save, since the
			// length limit comes from its Kontonummern ID.
			string	x;
			
			//Bewegungsdaten
			if (Typ == DatevSchema.Bewegungsdaten)
			{
				x = DbConnection.Current.gettext("SELECT MAX(konto) FROM Datevbewegungsdaten "
					+ "WHERE eDatenTyp = " + ((int)Typ).ToString());
				// A value may be at most kontoNr.ID + 1 characters long; for example with ID 4 the
				// limit is 5, so a MAX of 123456 with six characters makes the check fail.
				if (x != null && x.Length > (einrichtung.kontoNr.ID + 1))
				{
					return false;
				}
				//Gegenkonto
				x = DbConnection.Current.gettext("SELECT MAX(gegenkonto) FROM Datevbewegungsdaten "
					+ "WHERE eDatenTyp = " + ((int)Typ).ToString());
				if (x != null && x.Length > (einrichtung.kontoNr.ID + 1))
				{
					return false;
				}
			}
			//Stammdaten
			else if (Typ == DatevSchema.StammKonten || Typ == DatevSchema.StammDebKred)
			{
				// Both Stammdaten types check MAX(kennzeichen) of their own eDatenTyp against the
				// same limit.
				x = DbConnection.Current.gettext("SELECT MAX(kennzeichen) FROM Datevstammdaten "
					+ "WHERE eDatenTyp = " + ((int)Typ).ToString());
				if (x != null && x.Length > (einrichtung.kontoNr.ID + 1))
				{
					return false;
				}
			}
			// Schema types other than the three handled above are not checked and pass.
			return true;
		}
	}
}
