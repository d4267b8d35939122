/*
 * Represents a booking session stored in table sitzung, together with static operations that find,
 * close and reopen sessions. The first constructor inserts the row at once, so Save only ever
 * updates, and Discard on a new session deletes the stored row again. Closing and reopening change
 * the stapel flag of every booking of the session together with the session's active flag, in one
 * transaction. Users with role Fibu_Sitzung see all active sessions, other users only the ones
 * they started. A DataRowLocker guards edits, and QueryEditmode reloads the row when the lock is
 * granted.
 */
using System;
using System.Collections;
using System.Data;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using FiBuModul.Buchungsperiode;
using FiBuModul.FiBuEinrichtung;

using ReWeModul.Buchung.Data;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;

namespace ReWeModul.Sitzung
{
	public class Sitzung : ILockableDatensatz
	{
		public DateTime SitzungsDatumAnfang;
		public DatabaseLibrary.ZephirDate SitzungsDatumEnde;
		public int AnfangBearbeiterID;
		/// <summary>
		/// -1 means no user has closed the session; EndeUser returns null only for that value.
		/// </summary>
		public int EndeBearbeiterID;
		public int SitzungID;
		public string Bezeichnung;

		private DataRowLocker rowVersionInfo;
		private User user;
		private DbConnection dbConn;
		private bool aktiv;
		private bool deleted;
		private bool isNew;
		private bool modified;
		private int buchungsPeriodeID;
		private LaufendeNummer nummer;
		private BuchungPeriode aktPeriode;

		public Sitzung(User User, BuchungPeriode BP = null)
		{
			this.user = User;
			this.isNew = true;
			this.dbConn = user.Datenbankverbindung;
			// The key is chosen before the insert below, so the row is written with an explicit
			// SitzungID.
			this.SitzungID = this.dbConn.NextAvailableID("Sitzung", "SitzungID");
			this.AnfangBearbeiterID = user.UserID;
			this.EndeBearbeiterID = -1;
			this.SitzungsDatumAnfang = this.dbConn.GetDateTime();
			this.Aktiv = true;
			if (BP == null)
			{
				// Without a period argument the current booking period is used. buchungsPeriodeID
				// stays unset here, which is harmless because AktPeriode returns aktPeriode
				// directly when it is set.
				this.aktPeriode = BuchungPeriode.GetAktBuchungsPeriode();
			}
			else
			{
				this.aktPeriode = BP;
			}
			// Running number built with a condition on AnfangBearbeiterID for this user; it is
			// written into the Nummer column below.
			this.nummer = new LaufendeNummer(dbConn, false, "Sitzung", "Nummer", "AnfangBearbeiterID=" + user.UserID, false);
			// The row exists from this point on, while isNew stays true until Save; that is why
			// Discard has a row to delete.
			this.dbConn.InsertValues("Sitzung", new Parameter[] {
				new Parameter("SitzungID", this.SitzungID),
				new Parameter("AnfangBearbeiterID", this.AnfangBearbeiterID),
				new Parameter("dateAnfang", this.SitzungsDatumAnfang),
				new Parameter("bAktiv", this.Aktiv),
				new Parameter("Nummer", this.nummer),
				new Parameter("PeriodeID", this.aktPeriode.ID)
			});
			// The locker is created after the insert so that it refers to a stored row.
			this.rowVersionInfo = this.CreateDataRowLocker();
		}

		public Sitzung(User User, int SitzungID)
		{
			this.user = User;
			this.dbConn = user.Datenbankverbindung;
			this.SitzungID = SitzungID;
			// Load throws ZephirRecordNotFoundException for an unknown ID, in which case no locker
			// is created.
			this.Load();
			this.rowVersionInfo = this.CreateDataRowLocker();
		}

		public LaufendeNummer Nummer { get => this.nummer; set => this.nummer = value; }

		public User AnfangUser
		{
			get
			{
				if (this.AnfangBearbeiterID != -1)
				{
					return new User(this.AnfangBearbeiterID, false);
				}
				else
				{
					return null;
				}
			}
		}

		public User EndeUser
		{
			get
			{
				if (this.EndeBearbeiterID != -1)
				{
					return new User(this.EndeBearbeiterID, false);
				}
				else
				{
					return null;
				}
			}
		}

		public BuchungPeriode AktPeriode
		{
			get
			{
				// Loads lazily, only when no period object is held and the stored ID is valid.
				// Assigning null stores 0 as the ID.
				if (this.aktPeriode == null && DatensatzToolkit.IsValidID(this.buchungsPeriodeID))
				{
					this.aktPeriode = new BuchungPeriode(User.Current, this.buchungsPeriodeID);
				}
				return this.aktPeriode;
			}
			set
			{
				this.aktPeriode = value;
				if (this.aktPeriode != null)
				{
					this.buchungsPeriodeID = this.aktPeriode.ID;
				}
				else
				{
					this.buchungsPeriodeID = 0;
				}
			}
		}

		public bool Aktiv { get => this.aktiv; set => this.aktiv = value; }
		public bool Deleted => this.deleted;
		public bool Editiermodus => this.rowVersionInfo.Editiermodus;
		public bool IsNew => this.isNew;
		public bool Modified => this.modified;
		public int ID => this.SitzungID;

		private DataRowLocker CreateDataRowLocker()
		{
			return new DataRowLocker(this.user, "sitzung", "SitzungID", this.ID);
		}

		public void Delete()
		{
			try
			{
				// The transaction starts before the checks, so their exceptions also pass through
				// the catch. The catch rolls back and rethrows every failure as an
				// ApplicationException carrying only the message.
				this.dbConn.BeginTransaction_OBSOLETE();

				if (this.Deleted)
				{
					throw new ApplicationException(Sprachtools.Translate("Die Sitzung ist bereits gelöscht!"));
				}

				// A closed session has its bookings already posted, so it cannot be deleted.
				if (!this.Aktiv)
				{
					throw new ApplicationException(Sprachtools.Translate("Die Sitzung ist abgeschlossen. Buchungen sind bereits gebucht\n" +
						"und können nicht mehr gelöscht werden."));
				}

				this.QueryEditmode();
				// Bookings are deleted one by one, highest BuchungID first, before the session row
				// itself.
				foreach (string id in this.dbConn.getSingleColumn("SELECT BuchungID FROM buchung WHERE SitzungID=" + this.ID + " ORDER BY BuchungID DESC"))
				{
					new Standardbuchung(this.user, int.Parse(id)).Delete();
				}

				this.dbConn.nonquery("DELETE FROM sitzung WHERE SitzungID=" + this.SitzungID);
				this.deleted = true;

				this.dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				this.dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(ex.Message);
			}
		}

		public void LeaveEditmode()
		{
			if (this.rowVersionInfo != null)
			{
				this.rowVersionInfo.LeaveEditmode();
			}
		}

		private void Load()
		{
			using (DatabaseLibrary.IDataReaderEx r = this.dbConn.getResultReaderEx("SELECT * FROM sitzung WHERE SitzungID=" + this.SitzungID))
			{
				if (!r.Read())
				{
					throw new ZephirRecordNotFoundException(Sprachtools.Translate("Keine Sitzung gefunden!"));
				}
				this.Bezeichnung = r.GetString("aBezeichnung");
				this.nummer = new LaufendeNummer(r.GetString("Nummer"));
				this.AnfangBearbeiterID = r.GetInt32("AnfangBearbeiterID");
				this.EndeBearbeiterID = r.GetNullsafeInt("EndeBearbeiterID");
				this.SitzungsDatumAnfang = r.GetDateTime("dateAnfang");
				this.SitzungsDatumEnde = r.GetZephirDate("dateEnde");
				this.buchungsPeriodeID = r.GetInt32("PeriodeID");
				this.Aktiv = r.GetBoolean("bAktiv");
			}
			this.aktPeriode = new BuchungPeriode(this.user, this.buchungsPeriodeID);
		}

		public bool QueryEditmode()
		{
			try
			{
				if (this.rowVersionInfo.QueryEditmode())
				{
					this.Load();
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (EditmodeFailedException ex)
			{
				throw new ApplicationException(Sprachtools.Translate("Diese Sitzung kann nicht bearbeitet werden, da sie bereits von {0} bearbeitet wird.", ex.User.VollName));
			}
		}

		public void Discard()
		{
			// A new session already has a row from its constructor, so discarding it goes through
			// Delete, which requires the session to be active and the lock to be available.
			if (this.isNew)
			{
				this.modified = false;
				this.Delete();
			}

			this.modified = false;
		}

		public void Save()
		{
			try
			{
				// Update only; AnfangUser builds a User from AnfangBearbeiterID to supply the ID
				// written back.
				this.dbConn.UpdateValues("sitzung", "SitzungID=" + this.SitzungID, new Parameter[] {
					new Parameter("AnfangBearbeiterID", this.AnfangUser.UserID),
					new Parameter("PeriodeID", this.aktPeriode.ID),
					new Parameter("aBezeichnung", this.Bezeichnung),
					new Parameter("bAktiv", this.Aktiv),
					new Parameter("Nummer", this.Nummer)
				});
				// Tells the locker the row was changed, after the write has succeeded.
				this.rowVersionInfo.Modify();
				this.isNew = false;
				this.modified = false;
			}
			catch (ZephirDuplicateEntryException)
			{
				// A duplicate entry is reported as a failure to save the number.
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern der Nummer aufgetreten"));
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public void SetModified()
		{
			this.modified = true;
		}

		public static IList AlleOffenenSitzungenIDs(User User)
		{
			string sql;
			// The role decides the scope: all active sessions, or only those this user started.
			if (User.IsInRolle(Rolle.Fibu_Sitzung))
			{
				sql = "SELECT SitzungID FROM sitzung WHERE bAktiv=1";
			}
			else
			{
				sql = "SELECT SitzungID FROM sitzung WHERE bAktiv=1 AND AnfangBearbeiterID=" + User.UserID;
			}
			return User.Datenbankverbindung.getSingleColumn(sql);
		}

		public static Sitzung SitzungGeschäftsjahr(GeschaeftsJahr Aktjahrvortrag, string Bezeichnung)
		{
			// Picks this user's session with the given name in the given fiscal year whose period
			// has Nummer 1, taking the lowest month when several match.
			string sql = "SELECT SitzungID "
				+ "\tFROM sitzung s"
				+ "\tLEFT JOIN buchungsperiode bp ON bp.PeriodeID = s.PeriodeID"
				+ "\tLEFT JOIN geschaeftsjahr g ON g.JahrID = bp.JahrID"
				+ $" WHERE g.JahrID = {Aktjahrvortrag.ID}  AND bp.Nummer=1 AND AnfangBearbeiterID = {User.Current.ID} AND s.aBezeichnung = @Bezeichnung "
				+ " ORDER BY bp.Monat ASC LIMIT 1";
			object o = DbConnection.Current.getScalar(sql, new Parameter("Bezeichnung", Bezeichnung));
			// getScalar yields null when no row matches; the method then returns null instead of a
			// session.
			if (o != null)
			{
				return new Sitzung(User.Current, Convert.ToInt32(o));
			}
			else
			{
				return null;
			}
		}

		public static void SitzungBeenden(User User, Sitzung AktSitzung)
		{
			// Starts as DummyTransaction so the catch blocks can call Rollback even when
			// BeginTransaction itself throws.
			IDbTransaction idt = DummyTransaction.Instance;
			try
			{
				DbConnection dbConn = User.Datenbankverbindung;
				idt = dbConn.BeginTransaction_OBSOLETE();

				// Every booking of the session gets the Buchung stapel type in the same
				// transaction as the session update.
				dbConn.nonquery("UPDATE buchung SET eStapelkennzeichen=" + ((int)FiBuModul.Base.StapelKennzeichenTyp.Buchung).ToString() + " WHERE SitzungID=" + AktSitzung.SitzungID);
				// The in-memory fields are changed before the write and are not restored if it
				// rolls back.
				AktSitzung.Aktiv = false;
				AktSitzung.EndeBearbeiterID = User.UserID;
				AktSitzung.SitzungsDatumEnde = User.Datenbankverbindung.GetDateTime();
				dbConn.UpdateValues("sitzung", "SitzungID=" + AktSitzung.SitzungID,
				new Parameter("bAktiv", AktSitzung.Aktiv),
				new Parameter("EndeBearbeiterID", User.UserID),
				new Parameter("dateEnde", AktSitzung.SitzungsDatumEnde)
				);

				idt.Commit();
			}
			catch (ApplicationException)
			{
				idt.Rollback();
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Schließen aufgetreten"));
			}
			catch (Exception ex)
			{
				idt.Rollback();
				throw ex;
			}
		}

		/// <summary>
		/// Counts this user's active sessions with the given number string; the result is 0 when
		/// none match.
		/// </summary>
		public static int Sitzungen(string Nummer)
		{
			return Convert.ToInt32(DbConnection.Current.getScalar("SELECT COUNT(SitzungID) FROM sitzung WHERE bAktiv=1 AND Nummer=@Nummer AND AnfangBearbeiterID=" + User.Current.UserID, new Parameter("Nummer", Nummer)));
		}

		public static void SitzungEntsperren(User User, Sitzung AktSitzung)
		{
			IDbTransaction idt = DummyTransaction.Instance;
			try
			{
				DbConnection dbConn = User.Datenbankverbindung;
				idt = dbConn.BeginTransaction_OBSOLETE();

				// Reverses SitzungBeenden: bookings go back to unverändert and the session becomes
				// active again.
				dbConn.nonquery("UPDATE buchung SET eStapelkennzeichen=" + ((int)FiBuModul.Base.StapelKennzeichenTyp.unverändert).ToString() + " WHERE SitzungID=" + AktSitzung.SitzungID);
				AktSitzung.Aktiv = true;
				// The end user is set to 0 and is written through DbTools.NullSafeID, while
				// dateEnde is written as null.
				AktSitzung.EndeBearbeiterID = 0;
				AktSitzung.SitzungsDatumEnde = null;

				dbConn.UpdateValues("sitzung", "SitzungID=" + AktSitzung.SitzungID,
				new Parameter("bAktiv", AktSitzung.Aktiv),
				new Parameter("EndeBearbeiterID", DbTools.NullSafeID(AktSitzung.EndeBearbeiterID)),
				new Parameter("dateEnde", AktSitzung.SitzungsDatumEnde)
				);

				idt.Commit();
			}
			catch (ApplicationException)
			{
				idt.Rollback();
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Schließen aufgetreten"));
			}
			catch (Exception ex)
			{
				idt.Rollback();
				throw ex;
			}
		}

		public static Sitzung SitzungLaden(User User, int Nummer)
		{
			object scalar;
			if (User.IsInRolle(Rolle.Fibu_Sitzung))
			{
				scalar = User.Datenbankverbindung.getScalar("SELECT SitzungID FROM sitzung WHERE bAktiv=1 AND Nummer=" + Nummer);
			}
			else
			{
				scalar = User.Datenbankverbindung.getScalar("SELECT SitzungID FROM sitzung WHERE bAktiv=1 AND Nummer=" + Nummer + " AND AnfangBearbeiterID=" + User.UserID);
			}
			// With no match, the ID -1 is passed on, and Load throws ZephirRecordNotFoundException
			// unless some row has that ID.
			if (scalar == null)
			{
				return new Sitzung(User, -1);
			}
			return new Sitzung(User, Convert.ToInt32(scalar));
		}
	}
}
