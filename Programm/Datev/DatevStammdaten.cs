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
	/// Diese Klasse hält die Stammdaten des Datev Ex/Import-Interfaces.
	/// </summary>
	public class DatevStammdaten: ILockableDatensatz
	{
		/// <see cref="Typ"/>
		private DatevSchema	typ;

		/// <see cref="Ausgelagert" />
		private bool	ausgelagert;

		/// <see cref="ID" />
		private int	id;

		/// <see cref="KontoID" />
		private int	kontoID;

		/// <see cref="Kennzeichen" />
		private long	kz;

		/// <see cref="KennzeichenBezeichnung" />
		private string	kzBezeichnung;

		/// <see cref="Wert" />
		private string	wert;

		/// <summary>Der aktuelle Benutzer.</summary>
		private User	user;

		/// <summary>Datenbankverbindung.</summary>
		private DbConnection	dbConn;

		/// <summary>Speicherung der Editiermodus-Informationen.</summary>
		private DataRowLocker	rowVersionInfo;

		/// <see cref="IDatensatz" />
		private bool	isDeleted;

		/// <see cref="IDatensatz" />
		private bool	isModified;

		/// <see cref="IDatensatz" />
		private bool	isNew;

#region Eigenschaften

		/// <summary>
		/// Der Typ der Stammdaten (Sachkonten / Deb/Kred)
		/// </summary>
		public DatevSchema	Typ
		{
			get { return typ; }
			set { typ = value; }
		}
	
		/// <summary>
		/// Das Flag für ausgelagerte Stammdaten.
		/// </summary>
		public bool	Ausgelagert
		{
			get { return ausgelagert; }
			set { ausgelagert = value; }
		}
	
		/// <see cref="IDatensatz" />
		public bool	Editiermodus
		{
			get { return rowVersionInfo.Editiermodus; }
		}

		/// <see cref="IDatensatz" />
		public bool	IsDeleted
		{
			get { return isDeleted; }
		}

		/// <see cref="IDatensatz" />
		public bool	IsNew
		{
			get { return isNew; }
		}

		/// <see cref="IDatensatz" />
		public bool	Modified
		{
			get { return isModified; }
		}

		/// <summary>
		/// Fortlaufende DatenbankID.
		/// </summary>
		public int	ID
		{
			get { return id; }
		}
	
		/// <summary>
		/// Der Ertrags- / Aufwandkonto zu diesem Stammdatensatz.
		/// </summary>
		public int	KontoID
		{
			get { return kontoID; }
			set { kontoID = value; }
		}
	
		/// <summary>
		/// Der Wert des Kennzeichens.
		/// </summary>
		public long	Kennzeichen
		{
			get { return kz; }
			set { kz = value; }
		}
	
		/// <summary>
		/// Die Bezeichnung des Kennzeichens.
		/// </summary>
		public string	KennzeichenBezeichnung
		{
			get { return kzBezeichnung; }
			set { kzBezeichnung = value; }
		}
	
		/// <summary>
		/// Der Wert des Stammdatensatzes.
		/// </summary>
		public string	Wert
		{
			get { return wert; }
			set { wert = value; }
		}
#endregion

		
		/// <summary>
		/// Erstellt einen neuen DatevStammdaten.
		/// </summary>
		/// <param name="Typ">Der Typ.</param>
		public DatevStammdaten(DatevSchema Typ)
		{
			// A new record has no row locker. Editiermodus must not be read, and Delete must not
			// be called until the record has been loaded by ID.
			user = User.Current;
			dbConn = user.Datenbankverbindung;

			typ = Typ;
			isNew = true;
			isModified = true;
		}

		/// <summary>
		/// Erstellt einen neuen DatevStammdaten.
		/// </summary>
		/// <param name="ID">Zu ladender Datensatz.</param>
		public DatevStammdaten(int ID)
		{
			user = User.Current;
			dbConn = user.Datenbankverbindung;

			this.id = ID;
			rowVersionInfo = CreateDataRowLocker();
			Load();
		}

		/// <summary>
		/// Erstellt eine Instanz von DataRowLocker für Datensätze der Tabelle <c>DatevStammdaten</c>.
		/// </summary>
		/// <returns>Ein DataRowLocker-Objekt.</returns>
		private DataRowLocker	CreateDataRowLocker()
		{
			return new DataRowLocker(user, "datevstammdaten", "DatevStammdatenID", id);
		}

		#region IDatensatz Member
		/// <see cref="IDatensatz.Delete" />
		public void Delete()
		{
			try
			{
				// The lock is taken before deleting, and the record is reloaded as part of that. A
				// lock held by another user also ends in the "still in use" message.
				QueryEditmode();

				dbConn.DeleteRow("datevstammdaten", "DatevStammdatenID=" + id.ToString());

				isDeleted = true;
				isModified = false;
			}
			catch (Exception)
			{
				throw new ApplicationException(Sprachtools.Translate("Diese Datevstammdaten können nicht gelöscht werden "
					+ "da sie noch verwendet werden."));
			}
		}

		/// <see cref="DatabaseLibrary.Base.IDatensatz.Discard" />
		public void	Discard()
		{
			isModified = false;
			LeaveEditmode();
		}

		/// <see cref="DatabaseLibrary.Base.IDatensatz.LeaveEditmode" />
		public void LeaveEditmode()
		{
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
			string	cmd = "SELECT * FROM datevstammdaten WHERE DatevStammdatenID=" + id.ToString();

			using (IDataReaderEx reader = dbConn.getResultReaderEx(cmd))
			{
				if (! reader.Read())
				{
					throw new ApplicationException(Sprachtools.Translate("Die gewünschten Datevstammdaten konnten nicht gefunden werden."));
				}
				kz = reader.GetInt64("Kennzeichen");
				// A NULL account is read as 0, and Save writes 0 back through NullsafeInt, so 0
				// means "no account".
				kontoID = reader.GetNullsafeInt("KontoID", 0);
				// The stored integer is mapped back to a schema object, and Save stores typ in the
				// same eDatenTyp column.
				typ = DatevSchema.GetByID(reader.GetInt32("eDatenTyp"));
				wert = reader.GetString("aWert");
				ausgelagert = reader.GetBoolean("bAusgelagert");

				kzBezeichnung = reader.GetString("aKennzeichenBezeichnung");
			}
		}

		/// <see cref="DatabaseLibrary.Base.IDatensatz.QueryEditmode" />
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
			catch (EditmodeFailedException exp)
			{
				throw new ApplicationException(Sprachtools.Translate("Diese Stammdaten können nicht bearbeitet werden "
					+ "da sie bereits von {0} bearbeitet werden.", new object[] { exp.User.VollName }));
			}
		}

		/// <see cref="DatabaseLibrary.Base.IDatensatz.Save" />
		public void Save()
		{
			// Unlike DatevEinrichtung.Save, no transaction is used here, and only the message text
			// of a failure is passed on.
			try
			{
				Parameter[] parameters = new Parameter[] {
					new Parameter("Kennzeichen", kz),
					new Parameter("KontoID", DbConnection.NullsafeInt(kontoID)),
					new Parameter("aKennzeichenBezeichnung", kzBezeichnung),
					new Parameter("aWert", wert),
					new Parameter("bAusgelagert", ausgelagert),
					new Parameter("eDatenTyp", typ)
				};

				if (isNew)
				{
					id = dbConn.InsertValues_ID("datevstammdaten", parameters);
				}
				else
				{
					dbConn.UpdateValues("datevstammdaten", "DatevStammdatenID=" + id.ToString(), parameters);
				}

				isNew = false;
				isModified = false;
			}
			catch (Exception exp)
			{
				throw new ApplicationException(exp.Message);
			}
		}
		/// <summary>
		/// Mit der Methode Save_Ausgelagert können alle ausgelagerten Konten als ausgelagert 
		/// gekennzeichnet werden.
		/// </summary>
		/// <param name="KundenIDs">ID des Kunden.</param>
		public void Save_Ausgelagert(int[] KundenIDs)
		{
			try
			{
				// Each customer is flagged in its own update. If one fails, the earlier ones stay
				// flagged and the master-data update below is skipped.
				foreach (int i in KundenIDs)
				{
					dbConn.UpdateValues("Kunden", "KundenID =" + i.ToString(),
						new Parameter[] { new Parameter("bDatevAusgelagert", true)});
				}

				Parameter[] parameters = new Parameter[] {
					new Parameter("bAusgelagert", true)
				};

				// Every debtor/creditor master record not yet flagged is marked as exported,
				// whatever the given IDs are. This record's own field is not changed.
				dbConn.UpdateValues("datevstammdaten",
					"bAusgelagert= 0 AND eDatenTyp= " + DatevSchema.StammDebKred.ID.ToString(), parameters);
				isModified = false;
			}
			catch (Exception exp)
			{
				throw new ApplicationException(exp.Message);
			}
		}

		/// <summary>
		/// Save_AusgelagertSachkonten kennzeichnet ausgelagerte Datensätze als solche.
		/// </summary>
		/// <param name="KontenIDs">ID Kontennummer</param>
		public void Save_AusgelagertSachkonten(int[] KontenIDs)
		{
			try
			{
				for (int i= 0; i < KontenIDs.Length; i++)
				{
					dbConn.UpdateValues("Sachkonto", "SachkontoID =" + KontenIDs[i].ToString(),
						new Parameter[] { new Parameter("bDatevAusgelagert", true)});
				}

				Parameter[] parameters = new Parameter[] {
					new Parameter("bAusgelagert", true)
				};

				// Same pattern as Save_Ausgelagert, but it applies to general ledger accounts and
				// master records of the account type.
				dbConn.UpdateValues("datevstammdaten",
					"bAusgelagert= 0 AND eDatenTyp= " + DatevSchema.StammKonten.ID.ToString(), parameters);
				isModified =false;
			}
			catch (Exception exp)
			{
				throw new ApplicationException(exp.Message);
			}
		}
		#endregion

		/// <summary>
		/// Modifiziert den Aenderungs-Status.
		/// </summary>
		public void	SetModified()
		{
			this.isModified = true;
		}

		/// <summary>
		/// Die Methode FelderLängenPrüfen() überprüft die im Datev File 
		/// vorgesehenen Feldlängen und dient auch der allgemeinen Korrektheitsbestätigung.
		/// </summary>
		/// <param name="Stamm">Datensatzbeschrieb</param>
		/// <returns>String</returns>
		public static string FelderLängenPrüfen(DatevStammdaten Stamm)
		{
			string	errors = "";

			// Debtor/creditor records allow a code of up to 3 digits and a value of up to 60
			// characters. All other types allow 9 and 40. For example, code 1234 fails for
			// debtor/creditor but passes for accounts.
			if (Stamm.typ == DatevSchema.StammDebKred)
			{
				if (Stamm.Kennzeichen.ToString().Length > 3)
				{
					errors = errors + "\nDas Kennzechen ist zu lang (max. 3 - stellig).";
				}
				// Wert must not be null here; ToString on a null value throws.
				if (Stamm.Wert.ToString().Length > 60)
				{
					errors = errors + "\nDer Wert ist zu lang (max. 60 - stellig).";
				}
			}
			else
			{
				if (Stamm.Kennzeichen.ToString().Length > 9)
				{
					errors = errors+"\nDie Kontonummer ist zu lang (max. 9 - stellig).";
				}
				if (Stamm.Wert.ToString().Length > 40)
				{
					errors = errors+"\nDie Kontobeschriftung ist zu lang (max. 40 - stellig).";
				}
			}

			// An empty string means everything fits. Otherwise the text ends with a yes/no
			// question for the caller to show.
			if (errors != "")
			{
				errors = errors+"\n\nEin zu großer Inhalt wird auf Feldlänge gekürzt;\n"
					+ "Numerische Felder werden links abgeschnitten, alphanumerische Felder werden rechts abgesschnitten."
					+ "\n\nWollen Sie trotzdem speichern?";
			}
			return errors;
		}

		/// <summary>
		/// PflichtFelderPrüfen überprüft die Pflichtfelder.
		/// </summary>
		/// <param name="Stamm">Datensatzbeschrieb.</param>
		/// <returns>Gibt True/False zurück.</returns>
		public static bool PflichtFelderPrüfen(DatevStammdaten Stamm)
		{
			// A code of 0 or less counts as missing. A null Wert passes this check, because only
			// the empty string is rejected.
			return Stamm.Kennzeichen > 0 && Stamm.Wert != "";
		}

		/// <summary>
		/// PflichtFelderPrüfennurWert überprüft die Pflichtfelder.
		/// </summary>
		/// <param name="Stamm">Datensatzbeschrieb.</param>
		/// <returns>Gibt True/False zurück</returns>
		public static bool PflichtFelderPrüfennurWert(DatevStammdaten Stamm)
		{
			return Stamm.Wert != "";
		}
	}
}
