/*
 * Base class for database records that are identified by an integer primary key. A record is
 * created in one of three ways: as new with ID -1, from an ID with an optional immediate Load, or
 * from an already-positioned reader. Load fetches one row through the TableDefinition select and
 * fills the fields through the subclass's LoadFieldsRaw. Save and Delete wrap the pre/post hooks
 * and the insert, update or delete in one Transaction.Wrap, then update history, caches and raise
 * the events. LockableDatensatz adds a DataRowLocker, which decides editability once the record
 * exists in the database.
 */
using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Misc;
using System.Windows.Forms;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary;
using DatabaseLibrary.Misc;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace DatabaseLibrary.Base
	{
	/// <summary>
	/// Datensatz, der ein Schlüsselfeld (PrimaryKey) besitzt, auf dessen Basis ein Datensatz geladen werden kann.
	/// </summary>
	public abstract class Datensatz : IDatensatz, IDatenbankZeile
		{
		[ZephirNonSerialisable]
		protected readonly User user;
		[ZephirNonSerialisable]
		protected DbConnection dbConn { get { return user.Datenbankverbindung; } }
		/// <summary>
		/// Raised just before the insert and cleared only after SavePost succeeds, so IsNew still
		/// reads true inside SavePost although ID already holds the database value.
		/// </summary>
		private Boolean isnewWhileSavePost;
		///<summary>
		/// Ist auf -1, wenn neu anzulegen.
		///</summary>
		[ZephirNonSerialisable]
		public Int32 ID { get; protected set; } = -1;

		[ZephirNonSerialisable]
		public abstract TableDefinition TableDefinition { get; }

		protected abstract DatabaseLibrary.Parameter[] GetSaveParameter();

		protected abstract void LoadFieldsRaw(IDataReaderEx RD);

		/// <summary>
		/// Ungültiger Datensatz, der noch gespeichert werden muss
		/// </summary>
		protected Datensatz(IDatensatz Parent = null)
			{
			// The user is captured once; dbConn always goes through this user, so the record keeps
			// its connection even if User.Current changes later.
			user = User.Current;
			this.Parent = Parent;
			Modified = true;
			// History is virtual and its backing value is not yet assigned here, so unless a
			// subclass overrides the getter this call is skipped.
			History?.LogDatensatzErstellt(null, false);
			}

		/// <summary>
		/// Gültiger Datensatz
		/// </summary>
		/// <param name="ID">Ist der Datensatz in der Datenbank bekannt?</param>
		/// <param name="Load">Sofort Datensatz nachladen? Nur bei Tabellen mit vorhandener ID sinnvoll nutzbar</param>
		protected Datensatz(Int32 ID, Boolean Load = true, IDatensatz Parent = null)
			{
			user = User.Current;
			this.Parent = Parent;
			this.ID = ID;
			// ID is assigned before the check, so -1 and every other negative value are rejected
			// while 0 is accepted.
			if (ID < 0)
				throw new ZephirIllegalOperationException("ID muss größergleich 0 sein");
			// Load runs from the base constructor: subclass field initializers have already run,
			// but subclass constructor bodies have not, when LoadFieldsRaw executes.
			if (Load)
				this.Load();
			}

		/// <summary>
		/// Datensatz wird aus RD geladen
		/// </summary>
		protected Datensatz(IDataReaderEx RD, Int32 ID, IDatensatz Parent = null)
			: this(ID, false, Parent)
			{
			// The base constructor gets Load=false, so no query is issued and the current reader
			// row is used as-is; Modified keeps its default false.
			LoadFields(RD);
			}

		protected IDatensatz Parent { get; }

		[ZephirNonSerialisable]
		public Boolean Deleted { get; protected set; }
		/// <summary>
		/// A new record that is not deleted is editable; otherwise the answer comes from a lockable
		/// parent, then from a Datensatz parent, and is true when there is neither.
		/// </summary>
		[ZephirNonSerialisable]
		public virtual Boolean Editiermodus => !Deleted && IsNew | (Parent is ILockableDatensatz p ? p.Editiermodus : (Parent is Datensatz d ? d.Editiermodus : true)); // Parent ist wg. Child-Datensätzen mit sperrbarem Parent

		[ZephirNonSerialisable]
		public Boolean IsNew => ID == -1 || isnewWhileSavePost;

		[ZephirNonSerialisable]
		public virtual Boolean Modified { get; protected set; }

		[ZephirNonSerialisable]
		public virtual DatensatzHistory History { get; protected set; }

		/// <summary>
		/// Lädt den Datensatz neu aus der Datenbank.
		/// </summary>
		protected virtual void Load()
			{
			var tableDefinition = TableDefinition;
			var tableAlias = tableDefinition.TableAlias;
			// With alias "t" and primary column "ID" for record 5 this yields "<SelectFromJoin>
			// WHERE t.ID=5"; a null alias formats as an empty string, giving "WHERE ID=5".
			using (var ds = dbConn.getResultReaderEx(string.Format(
				"{0} WHERE {1}{2}={3}",
				tableDefinition.SelectFromJoin,
				tableAlias != null ? tableAlias + "." : null,
				tableDefinition.PrimaryColumnName,
				ID)))
				if (ds.Read())
					{
					LoadFields(ds);
					Modified = false;
					}
				else
					{
					// When no user is logged in, a missing row returns silently and the fields
					// keep their previous values.
					if (User.Current == null) return;
					throw new ZephirRecordNotFoundException(Sprachtools.Translate(
						"Der {0}-Datensatz mit ID {1} konnte in der Datenbank nicht gefunden werden.", tableDefinition.DatensatzBezeichnung, ID));
					}
			}

		/// <summary>
		/// The inserted row's generated key replaces -1 here, before SavePost runs.
		/// </summary>
		protected virtual void Hinzufügen() => ID = dbConn.InsertValues_ID(TableDefinition.TableName, GetSaveParameter());

		protected virtual void Aktualisieren()
			{
			var tableDefinition = TableDefinition;
			// The WHERE clause uses the bare primary column name without the table alias that Load
			// uses.
			dbConn.UpdateValues(tableDefinition.TableName,
			string.Format("{0}={1}", tableDefinition.PrimaryColumnName, ID),
			GetSaveParameter());
			}

		public virtual void Delete()
			{
			var tableDefinition = TableDefinition;
			if (Deleted) throw new ZephirIllegalOperationException(
				Sprachtools.Translate("Der {0}-Datensatz war bereits gelöscht.", tableDefinition.DatensatzBezeichnung));
			else if (IsNew) { History?.Discard(); Deleted = true; OnDeleted?.Invoke(this, EventArgs.Empty); }
			else
				{
				using (var transaction = Transaction.Wrap(dbConn))
					{
					try
						{
						// DeletePrä, the row delete and DeletePost share one transaction; a
						// constraint violation becomes an ApplicationException saying the record
						// is still in use, with the original as inner exception.
						DeletePrä();
						dbConn.DeleteRow(tableDefinition.TableName, string.Format("{0}={1}", tableDefinition.PrimaryColumnName, ID));
						DeletePost();
						History?.Delete();
						// Set last inside the try, so a failing hook or history call leaves
						// Deleted false.
						Deleted = true;
						}
					catch (ZephirConstraintException er)
						{
						transaction.Rollback();
						throw new ApplicationException(
							Sprachtools.Translate("Der {0}-Datensatz konnte nicht gelöscht werden, da er noch verwendet wird.", tableDefinition.DatensatzBezeichnung),
							er);
						}
					catch
						{
						transaction.Rollback(); throw;
						}
					}

				// Cache aufräumen bzw. updaten
				tableDefinition.UpdateCaches(this);
				// Raised after the transaction wrapper has been disposed, and only when no
				// exception escaped.
				OnDeleted?.Invoke(this, EventArgs.Empty);
				}
			}

		public virtual void Discard() => Discard(true);

		public virtual void Discard(bool OnlyIfModified)
			{
			// History is discarded first; a new record is then dropped via Delete, an existing one
			// is reloaded from the database when modified or when OnlyIfModified is false.
			History?.Discard();
			if (IsNew) Delete();
			else if (!OnlyIfModified || Modified) Load();
			}

		/// <summary>
		/// The parameterless Save always issues the UPDATE for existing records, even when nothing
		/// was modified.
		/// </summary>
		public virtual void Save() => Save(false);

		public virtual void Save(bool OnlyIfModified)
			{
			// isnewWhileSavePost ist nur im Save benutzen! IsNew kann nie auf false gesetzt werden, wegen Transaktion.
			var tableDefinition = TableDefinition;
			String BezeichungDatensatz = tableDefinition.DatensatzBezeichnung;
			// Editability is checked before deletion, so a deleted record that is not editable
			// reports the edit-mode error.
			if (!Editiermodus) throw new ZephirIllegalOperationException(
				Sprachtools.Translate("Der {0}-Datensatz befindet sich nicht im Bearbeitungsmodus.", BezeichungDatensatz));
			if (Deleted) throw new ZephirIllegalOperationException(
				Sprachtools.Translate("Der {0}-Datensatz war bereits gelöscht.", BezeichungDatensatz));
			using (var transaction = Transaction.Wrap(dbConn))
				{
				try
					{
					SavePrä(OnlyIfModified);
					// If the transaction rolls back after Hinzufügen, ID already holds the new
					// value. isnewWhileSavePost stays true, so IsNew remains true.
					if (IsNew)
						{
						isnewWhileSavePost = true;
						Hinzufügen();
						}
					else if (!OnlyIfModified || Modified)
						Aktualisieren();
					SavePost(OnlyIfModified);
					isnewWhileSavePost = false;
					History?.Save();
					Modified = false;
					}
				catch (ZephirDuplicateEntryException er)
					{
					// Duplicate-key and constraint errors are rethrown as the same exception type
					// with a translated message and the original as inner exception.
					transaction.Rollback();
					throw new ZephirDuplicateEntryException(
						Sprachtools.Translate("Der {0}-Datensatz kann nicht gespeichert werden, da bereits ein Datensatz mit der gleichen Nummer existiert.", BezeichungDatensatz),
						er);
					}
				catch (ZephirConstraintException er)
					{
					transaction.Rollback();
					throw new ZephirConstraintException(
						Sprachtools.Translate("Der {0}-Datensatz kann nicht gespeichert werden, da ein abhängiger Datensatz nicht gefunden wurde.", BezeichungDatensatz),
						er);
					}
				catch
					{
					transaction.Rollback(); throw;
					}

				// Cache aufräumen bzw. updaten
				tableDefinition.UpdateCaches(this);
				// Unlike in Delete, the cache update and OnSaved run inside the transaction
				// using-block, after the try.
				OnSaved?.Invoke(this, EventArgs.Empty);
				}
			}

		public void SetModified() => Modified = true;

		/// <summary>
		/// History is disabled while the fields are read from the database so the loaded values are
		/// not recorded as user changes; the finally sets it back to true regardless of its earlier
		/// value.
		/// </summary>
		public void LoadFields(IDataReaderEx RD)
			{
			try
				{
				if (History != null) History.Enabled = false;
				LoadFieldsRaw(RD);
				}
			finally
				{
				if (History != null) History.Enabled = true;
				}
			}

		///<summary>
		///Events innerhalb <see cref="Delete"/>
		///</summary>
		public event EventHandler OnDeleted;
		///<summary>
		///Events innerhalb <see cref="Save"/> und innerhalb der Transaction
		///</summary>
		public event EventHandler OnSaved;


		protected virtual void DeletePrä()
			{
			// Event nicht ansetzen, da es bei Window- und MessageBox-Operation zu Problemen führt (Transaktionen werden blockiert).
			}
		protected virtual void DeletePost()
			{
			}
		protected virtual void SavePrä(Boolean OnlyIfModified)
			{
			}
		protected virtual void SavePost(Boolean OnlyIfModified)
			{
			}
		public void SetModifiedFalse() => Modified = false;
		}

	public abstract class LockableDatensatz : Datensatz, ILockableDatensatz
		{
		private DataRowLocker rowLocker;

		/// <summary>
		/// No locker exists yet; one is created in Hinzufügen on the first save, so until then
		/// Editiermodus depends on IsNew alone.
		/// </summary>
		public LockableDatensatz() : base()
			{
			}

		public LockableDatensatz(Int32 ID, bool Load = true) : base(ID, Load)
			{
			// The locker is created after the base constructor, so it is built after any initial
			// Load.
			rowLocker = ErstelleDatenRowLocker();
			}

		///<param name="RD">Wenn <see langword="null"/>, wird nur der Editiermodus initialisiert (sonst muss Load() aufgerufen werden!)</param>
		public LockableDatensatz(IDataReaderEx RD, Int32 ID) : base(RD, ID)
			{
			rowLocker = ErstelleDatenRowLocker();
			}

		/// <summary>
		/// Unlike the base class, the parent is not consulted; an existing record without a locker
		/// is never editable.
		/// </summary>
		[ZephirNonSerialisable]
		public override Boolean Editiermodus => !Deleted && (IsNew || (rowLocker?.Editiermodus ?? false)); // Parent wird nicht mir hinzugefgt, wegen Child-Datensätzen mit sperrbarem Parent

		public Boolean VersionVerändert => rowLocker?.VersionChanged ?? false;

		/// <summary>
		/// New records return false because they are already editable through IsNew. After a
		/// successful lock the record is reloaded, so editing starts from the current database row.
		/// A lock held by someone else becomes an ApplicationException naming that user.
		/// </summary>
		public virtual Boolean QueryEditmode()
			{
			if (IsNew) return false;
			try
				{
				if (rowLocker != null && rowLocker.QueryEditmode())
					{
					Load();
					return true;
					}
				return false;
				}
			catch (EditmodeFailedException er)
				{
				throw new ApplicationException(
					Sprachtools.Translate("Der {0}-Datensatz kann nicht bearbeitet werden, da er bereits von {1} bearbeitet wird.",
					TableDefinition.DatensatzBezeichnung, er.User.VollName));
				}
			}

		/// <summary>
		/// After the UPDATE the locker is told the row changed via Modifiziere.
		/// </summary>
		protected override void Aktualisieren()
			{
			base.Aktualisieren();
			if (rowLocker != null)
				rowLocker.Modifiziere();
			}

		private DataRowLocker ErstelleDatenRowLocker()
			{
			var tableDefinition = TableDefinition;
			return new DataRowLocker(user, tableDefinition.TableName, tableDefinition.PrimaryColumnName, ID);
			}

		/// <summary>
		/// The locker needs the generated ID, so it is created only after the insert and
		/// immediately takes edit mode; the record therefore stays editable once IsNew turns false
		/// at the end of Save.
		/// </summary>
		protected override void Hinzufügen()
			{
			base.Hinzufügen();
			rowLocker = ErstelleDatenRowLocker();
			rowLocker.QueryEditmode();
			}

		public void LeaveEditmode()
			{
			// Nothing is released for new or deleted records.
			if (rowLocker != null && !IsNew && !Deleted)
				rowLocker.LeaveEditmode();
			}
		}
	}
