/*
 * Persists commission groups and their rate entries in the provisionsgruppen and
 * provisionsgruppeneintrag tables, along with the small enum sets stored in them. Creating a group
 * or an entry inserts a placeholder row at once to obtain its ID, so the object must later be
 * saved or discarded; Discard and Reject delete the row while it is still new. Loading a group
 * reads its name and number, then builds one entry object per stored entry row, and each entry
 * uses the group's connection. A group's kind comes from the basis of its first saved entry, and
 * new entries take their default basis from that kind. Group saves and deletes run inside a
 * transaction, while entry saves and deletes run directly.
 */
using System;
using System.Collections;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;

namespace WaWi.Geschäftspartner.ProvisionsgruppenModul
{
	public class Provisionsgruppen : IDatensatz, IDatabaseRow
	{
		private User user;
		public DbConnection dbConn;
		/// <summary>
		/// Set only by the creating constructor. Save commits the number through it, and groups
		/// loaded from the database leave it null.
		/// </summary>
		private LaufnummerAlpha lfdnr;
		private bool deleted;
		/// <summary>
		/// True from creation until the first successful Save. Discard uses it to decide whether
		/// the placeholder row must be deleted.
		/// </summary>
		private bool isnew;
		protected bool modified;
		private decimal provision;
		private int provisionsgruppenID;
		private string basis;
		private string bezeichnung;
		private string provisionsgruppennummer;
		/// <summary>
		/// Holds this group's entry objects. It is filled by the loading constructors and is the
		/// basis of Gruppenart.
		/// </summary>
		private System.Collections.IList provisionsgruppeneinträge = new System.Collections.ArrayList();

		public Provisionsgruppen(User User)
		{
			try
			{
				user = User;
				dbConn = user.Datenbankverbindung;
				// A placeholder row with an empty name is inserted first to obtain the ID. The row
				// exists even if the group is never saved, until Discard removes it.
				provisionsgruppenID = dbConn.InsertValues_ID("provisionsgruppen", new Parameter("aBezeichnung", ""));
				// The number is read after SetAllowAlpha is applied for the table. The constructor
				// taking a number later parses it with long.Parse, so the number has to be
				// numeric.
				lfdnr = new LaufnummerAlpha(NummerTyp.Provisionsgruppen, "Provisionsgruppen", "Nummer", null, true);
				lfdnr.SetAllowAlpha("Provisionsgruppen", false);
				provisionsgruppennummer = lfdnr.Nummer;
				modified = true;
				isnew = true;
			}
			catch (Exception e)
			{
				// Any failure is rolled back and rethrown, so the caller never receives a
				// half-built group.
				dbConn.Rollback_OBSOLETE();
				throw e;
			}
		}

		public Provisionsgruppen(User User, int ProvisionsgruppenID)
		{
			user = User;
			dbConn = user.Datenbankverbindung;
			provisionsgruppenID = ProvisionsgruppenID;
			// Throws ApplicationException when no row has this ID. Entries are loaded only after
			// the header row is found.
			using (IDataReaderEx reader = dbConn.getResultReaderEx("select aBezeichnung, nummer from provisionsgruppen where ProvisionsgruppenID=" + provisionsgruppenID))
			{
				if (!reader.Read())
				{
					throw new ApplicationException(Sprachtools.Translate("Die Provisionsgruppe \"{0}\" konnte nicht gefunden werden", provisionsgruppenID));
				}
				bezeichnung = reader.GetString("aBezeichnung");
				provisionsgruppennummer = reader.GetString("nummer");
			}

			// The foreach casts each ID to string and then uses int.Parse, so the column values
			// must come back as strings. Each entry re-reads its own row.
			foreach (string entryID in dbConn.getSingleColumn("select ProvisionsgruppenEintragID from provisionsgruppeneintrag where ProvisionsgruppenID=" + provisionsgruppenID))
			{
				provisionsgruppeneinträge.Add(new ProvisionsgruppenEintrag(this, int.Parse(entryID)));
			}
		}

		public Provisionsgruppen(User User, String Nummer)
		{

			user = User;
			dbConn = user.Datenbankverbindung;
			provisionsgruppennummer = Nummer;
			// The number is parsed with long.Parse and placed into the SQL unquoted, so a
			// non-numeric Nummer throws FormatException before any query runs.
			using (IDataReaderEx reader = dbConn.getResultReaderEx("select aBezeichnung, ProvisionsgruppenID from provisionsgruppen where nummer =" + long.Parse(provisionsgruppennummer)))
			{
				if (!reader.Read())
				{
					throw new ApplicationException(Sprachtools.Translate("Die Provisionsgruppe \"{0}\" konnte nicht gefunden werden", provisionsgruppennummer));
				}
				provisionsgruppenID = reader.GetInt32("ProvisionsgruppenID");
				bezeichnung = reader.GetString("aBezeichnung");
			}

			foreach (string entryID in dbConn.getSingleColumn("select ProvisionsgruppenEintragID from provisionsgruppeneintrag where ProvisionsgruppenID=" + provisionsgruppenID))
			{
				provisionsgruppeneinträge.Add(new ProvisionsgruppenEintrag(this, int.Parse(entryID)));
			}
		}

		public System.Collections.IList Provisionsgruppeneinträge
		{
			get
			{
				return provisionsgruppeneinträge;
			}
		}

		public Gruppenart Gruppenart
		{
			get
			{
				// Defaults to Komplett when no saved entry exists. Otherwise only the first entry
				// that is not new decides: Marge gives NurMarge, and Umsatz or Rohgewinn give
				// AllesAußerMarge. Entries loaded from the database count as not new.
				Gruppenart retVal = Gruppenart.Komplett;
				if (provisionsgruppeneinträge != null || provisionsgruppeneinträge.Count > 0)
				{
					foreach (ProvisionsgruppenEintrag e in provisionsgruppeneinträge)
					{
						if (!e.IsNew)
						{
							if (e.ProvisionBasis == ProvisionBasis.Marge)
							{
								retVal = Gruppenart.NurMarge;
							}
							else
							{
								retVal = Gruppenart.AllesAußerMarge;
							}
							break;
						}
					}
				}
				return retVal;
			}
		}

		public bool Deleted
		{
			get
			{
				return deleted;
			}
		}

		public bool IsNew
		{
			get
			{
				return isnew;
			}
			set
			{
				isnew = value;
			}
		}

		public bool Modified
		{
			get
			{
				return modified;
			}
			set
			{
				modified = value;
			}
		}

		public decimal Provision
		{
			get
			{
				return provision;
			}
			set
			{
				provision = value;
			}
		}

		public int ID
		{
			get
			{
				return provisionsgruppenID;
			}
		}

		public string Basis
		{
			get
			{
				return basis;
			}
			set
			{
				basis = value;
			}
		}

		public string Bezeichnung
		{
			get
			{
				return bezeichnung;
			}

			set
			{
				bezeichnung = value;
			}
		}

		public string Nummer
		{
			get
			{
				return provisionsgruppennummer;
			}
			set
			{
				provisionsgruppennummer = value;
			}
		}

		public void Delete()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				// Entries are deleted before the group row inside one transaction, so after a
				// rollback both remain in place.
				dbConn.nonquery("delete from ProvisionsgruppenEintrag where ProvisionsgruppenID=" + ID + "");
				dbConn.nonquery("delete from Provisionsgruppen where ProvisionsgruppenID=" + ID + "");
				dbConn.Commit_OBSOLETE();
				deleted = true;
				modified = false;
			}
			catch (Exception e)
			{
				dbConn.Rollback_OBSOLETE();
				throw e;
			}
		}

		private int GetInt(string Query)
		{
			// Returns -1 when the query yields null. Any other text must parse as an int, or
			// int.Parse throws.
			string retVal = dbConn.gettext(Query);
			if (retVal == null)
			{
				return (-1);
			}
			return int.Parse(retVal);
		}

		public void Discard()
		{
			// A new group already has its placeholder row from the constructor, so discarding
			// deletes that row along with its entries. A saved group only clears its modified
			// flag.
			if (isnew)
			{
				Delete();
			}
			modified = false;
		}

		public void Save()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				// Only the name and the number are written; Provision and Basis are not part of
				// this update.
				dbConn.UpdateValues("Provisionsgruppen", "ProvisionsgruppenID = " + ID + "", new Parameter("aBezeichnung", Bezeichnung), new Parameter("nummer", provisionsgruppennummer));
				// lfdnr exists only for groups made by the creating constructor, so only their
				// number is committed to the generator, between begin and commit.
				if (lfdnr != null)
				{
					lfdnr.Save(Nummer);
				}
				dbConn.Commit_OBSOLETE();
				modified = false;
				isnew = false;
			}
			catch (ZephirDuplicateEntryException)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Provisionsgruppennummer schon vergeben!"));
			}
			catch (Exception e)
			{
				dbConn.Rollback_OBSOLETE();
				throw e;
			}
		}

		public void SetModified()
		{
			modified = true;
		}
	}

	/// <summary>
	/// The calculation base of an entry, stored by ID in eProvisionBasis: 0 Umsatz, 1 Rohgewinn
	/// (labelled "Rohertrag") and 2 Marge. Gruppenart singles out only Marge.
	/// </summary>
	public class ProvisionBasis : EnumWrapper
	{
		private ProvisionBasis(int ID, string Bez) : base(ID, Bez) { }

		public static ProvisionBasis GetByID(int Val)
		{
			return (ProvisionBasis)EnumWrapper.GetByID(typeof(ProvisionBasis), Val);
		}

		public static ProvisionBasis[] GetValues()
		{
			return (ProvisionBasis[])GetValues(typeof(ProvisionBasis));
		}

		public static readonly ProvisionBasis Umsatz = new ProvisionBasis(0, Sprachtools.Translate("Umsatz"));
		public static readonly ProvisionBasis Rohgewinn = new ProvisionBasis(1, Sprachtools.Translate("Rohertrag"));
		public static readonly ProvisionBasis Marge = new ProvisionBasis(2, Sprachtools.Translate("Marge"));
	}

	/// <summary>
	/// Stored by ID in the eVerknuepfung column of an entry. New entries start as Vorrang (0).
	/// </summary>
	public class EintragVerknüpfung : EnumWrapper
	{
		private EintragVerknüpfung(int ID, string Bez) : base(ID, Bez) { }

		public static EintragVerknüpfung GetByID(int Val)
		{
			return (EintragVerknüpfung)EnumWrapper.GetByID(typeof(EintragVerknüpfung), Val);
		}

		public static EintragVerknüpfung[] GetValues()
		{
			return (EintragVerknüpfung[])GetValues(typeof(EintragVerknüpfung));
		}

		public static readonly EintragVerknüpfung Vorrang = new EintragVerknüpfung(0, Sprachtools.Translate("Vorrang"));
		public static readonly EintragVerknüpfung Nachrang = new EintragVerknüpfung(1, Sprachtools.Translate("Nachrang"));
	}

	/// <summary>
	/// One rate row of a group: a BetragVon–BetragBis band with a ProvisionSatz, a basis and a link
	/// kind. It keeps the group's connection and ID and writes only its own row.
	/// </summary>
	public class ProvisionsgruppenEintrag
	{
		private DbConnection dbConn;
		private Provisionsgruppen provisionsgruppe;
		private ProvisionBasis provisionBasis;
		private EintragVerknüpfung eintragverkn;
		private bool deleted;
		private bool isnew;
		private bool modified;

		private decimal betragBis = 0.00M;
		private decimal betragVon = 0.00M;
		private int ProvisionsgruppenEintragID;
		private int ProvisionsgruppenID;
		/// <summary>
		/// Provision_abgerechnet and Rohgewinn_abgerechnet start at zero and are neither loaded nor
		/// saved by this class.
		/// </summary>
		public decimal Provision_abgerechnet = 0.00M;
		private decimal provisionSatz = 0.00M;
		public decimal Rohgewinn_abgerechnet = 0.00M;

		public ProvisionsgruppenEintrag(Provisionsgruppen Provisionsgruppen)
		{
			try
			{
				provisionsgruppe = Provisionsgruppen;
				dbConn = Provisionsgruppen.dbConn;
				ProvisionsgruppenID = Provisionsgruppen.ID;
				// The default basis follows the group's current kind: Marge when its first saved
				// entry is Marge, otherwise Rohgewinn. The new entry is not added to the group's
				// Provisionsgruppeneinträge here.
				provisionBasis = Provisionsgruppen.Gruppenart == Gruppenart.NurMarge ? ProvisionBasis.Marge : ProvisionBasis.Rohgewinn;
				eintragverkn = EintragVerknüpfung.Vorrang;
				isnew = true;
				modified = true;
				// The row is inserted only after the defaults are set. On failure the catch rolls
				// back the connection and rethrows.
				ProvisionsgruppenEintragID = dbConn.InsertValues_ID("provisionsgruppeneintrag", new Parameter("ProvisionsgruppenID", ProvisionsgruppenID));
			}
			catch (Exception e)
			{
				dbConn.Rollback_OBSOLETE();
				throw e;
			}
		}

		//Konstruktor läd vorhandene Provisionsgruppeneinträge
		public ProvisionsgruppenEintrag(Provisionsgruppen Provisionsgruppen, int ProvisionsgruppenEintragID)
		{
			provisionsgruppe = Provisionsgruppen;
			dbConn = Provisionsgruppen.dbConn;
			this.ProvisionsgruppenEintragID = ProvisionsgruppenEintragID;
			ProvisionsgruppenID = Provisionsgruppen.ID;
			// Filtering on both the entry ID and the group ID means an entry belonging to another
			// group is reported as not found.
			using (IDataReaderEx reader = dbConn.getResultReaderEx(
				"SELECT eProvisionBasis, fpBetragvon" +
					", fpBetragbis, eVerknuepfung, fpProvisionSatz" +
					" FROM ProvisionsgruppenEintrag WHERE ProvisionsgruppenEintragID = " + this.ProvisionsgruppenEintragID +
					" AND ProvisionsgruppenID = " + ProvisionsgruppenID))
			{
				if (!reader.Read())
				{
					throw new ApplicationException(Sprachtools.Translate("Der Provisionssatz Nr. \"{0}\" konnte nicht gefunden werden!", this.ProvisionsgruppenEintragID));
				}
				// GetByID maps the stored integers back to enum instances. isnew stays false for
				// loaded entries, so Gruppenart takes them into account.
				provisionBasis = ProvisionBasis.GetByID(reader.GetInt32("eProvisionBasis"));
				betragVon = reader.GetDecimal("fpBetragVon");
				betragBis = reader.GetDecimal("fpBetragBis");
				eintragverkn = EintragVerknüpfung.GetByID(reader.GetInt32("eVerknuepfung"));
				provisionSatz = reader.GetDecimal("fpProvisionSatz");
			}
		}

		public ProvisionBasis ProvisionBasis
		{
			get
			{
				return provisionBasis;
			}
			set
			{
				provisionBasis = value;
			}
		}

		public EintragVerknüpfung Eintragverkn
		{
			get
			{
				return eintragverkn;
			}
			set
			{
				eintragverkn = value;
			}
		}

		public bool Deleted
		{
			get
			{
				return deleted;
			}
		}

		public bool IsNew
		{
			get
			{
				return isnew;
			}
		}

		public bool Modified
		{
			get
			{
				return modified;
			}
			set
			{
				modified = value;
			}
		}

		public decimal BetragVon
		{
			get
			{
				return betragVon;
			}
			set
			{
				betragVon = value;
			}
		}

		public decimal BetragBis
		{
			get
			{
				return betragBis;
			}
			set
			{
				betragBis = value;
			}
		}

		public decimal ProvisionSatz
		{
			get
			{
				return provisionSatz;
			}
			set
			{
				provisionSatz = value;
			}
		}

		public int ID
		{
			get
			{
				return ProvisionsgruppenEintragID;
			}
		}

		public void Delete()
		{
			try
			{
				// Deletes the row immediately and outside any transaction. Errors are rewrapped as
				// ApplicationException that carries only the message.
				dbConn.nonquery("delete from ProvisionsgruppenEintrag where ProvisionsgruppenEintragID=" + ProvisionsgruppenEintragID + "");
				deleted = true;
			}
			catch (Exception e)
			{
				throw new ApplicationException(e.Message);
			}
		}

		public void Reject()
		{
			// Mirrors Provisionsgruppen.Discard: the placeholder row of a still-new entry is
			// deleted.
			if (isnew)
			{
				Delete();
			}
			modified = false;
		}

		public void Save()
		{
			try
			{
				// Writes every column, including ProvisionsgruppenID through NullsafeInt. The new
				// and modified flags are cleared only when the update succeeds. Only
				// ApplicationException is caught and rewrapped; other exceptions pass through
				// unchanged.
				dbConn.UpdateValues("ProvisionsgruppenEintrag", "ProvisionsgruppenEintragID = " + ProvisionsgruppenEintragID + "",
					new Parameter("ProvisionsgruppenID", DbConnection.NullsafeInt(ProvisionsgruppenID)),
					new Parameter("eProvisionBasis", ProvisionBasis),
					new Parameter("eVerknuepfung", eintragverkn),
					new Parameter("fpBetragvon", BetragVon),
					new Parameter("fpBetragbis", BetragBis),
					new Parameter("fpProvisionSatz", ProvisionSatz));
				modified = false;
				isnew = false;
			}
			catch (ApplicationException e)
			{
				throw new ApplicationException(e.Message);
			}
		}

		public void SetModified()
		{
			modified = true;
		}

	}
}
