/*
 * Represents one row of the GlobaleOptionen table as an editable object. The constructors either
 * insert a fresh row at once or load an existing one by ID or by number. Property setters mark the
 * object dirty, and Save writes every column back in one update. Related data is loaded lazily on
 * first access: the manufacturer through HerstellerID, the option's values from GlobaleWerte, and
 * the follow-up option through FolgeOptionenID, with a parent chain used to detect cycles. Delete
 * removes all values before the option row, and Discard on a still-new object deletes the row the
 * constructor inserted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary.Base;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.LaufendeNummern;
using DatabaseLibrary;

namespace WaWi.Artikel.GlobaleOptionen
{
	public class GlobaleOption : IDatensatz, IDatabaseRow
	{
		#region Member
		/// <summary>
		/// The user supplies the database connection; dbConn reads it on every access, so all
		/// queries follow the user's current connection.
		/// </summary>
		protected User user;
		protected DbConnection dbConn => user.Datenbankverbindung;

		protected LaufendeNummer nummer;
		protected Lieferant hersteller;
		/// <summary>
		/// Internal so that GlobalerWert's loading constructor can append itself directly; null
		/// means the values have not been loaded yet.
		/// </summary>
		internal List<GlobalerWert> optionsWerte;
		/// <summary>
		/// parent is only set by the three-argument constructor, and FolgeOption uses it to walk
		/// back along the chain of options that led here.
		/// </summary>
		protected GlobaleOption folgeOption,
							   parent;

		private bool deleted;
		protected bool dirty;
		protected bool isnew;

		/// <summary>
		/// warengruppeID defaults to the article category; the database stores that default as 0,
		/// and Load and Save translate between the two.
		/// </summary>
		protected int stellen = 2,
					 folgeOptionID,
					 herstellerID,
					 optionenID,
					 position,
					 warengruppeID = (int)KategorieTyp.Artikel;

		protected string bemerkung,
						  bezeichnung;
		#endregion Member

		protected GlobaleOption() { }

		/// <summary>
		/// Es wird ein neues Options-Objekt angelegt
		/// </summary>
		public GlobaleOption(User User)
		{
			this.user = User;
			this.isnew = true;
			this.dirty = true;

			this.nummer = new LaufendeNummer(this.dbConn, "aOptionsNr", "GlobaleOptionen", "aNummer");
			this.bezeichnung = "(Neue Option)";
			this.bemerkung = string.Empty;
			this.herstellerID = 0;

			// The row is inserted immediately with name, remark and a freshly drawn number, so ID
			// is valid right away; isnew stays true until Save, and Discard deletes this row.
			this.optionenID = this.dbConn.InsertValues_ID("GlobaleOptionen", new Parameter("aBez", this.bezeichnung),
				new Parameter("aBemerkung", this.bemerkung), new Parameter("aNummer", this.nummer.Nummer));
		}

		/// <summary>
		/// Das Options-Objekt lädt die Daten der Option aus der DB
		/// </summary>
		public GlobaleOption(User User, int ID)
		{
			this.user = User;
			this.Load(ID);
		}

		/// <summary>
		/// Das Options-Objekt lädt die Daten der Option aus der DB
		/// </summary>
		public GlobaleOption(User User, string Nummer)
		{
			this.user = User;
			// The number is matched with LIKE. When nothing matches, Load(-1) runs, which throws
			// ApplicationException unless a row with ID -1 exists.
			string result = User.Datenbankverbindung.gettext("SELECT OptionenID FROM GlobaleOptionen WHERE aNummer LIKE @Nummer",
				new Parameter("Nummer", Nummer));

			if (result == null)
				this.Load(-1);
			else
				this.Load(int.Parse(result));
		}

		/// <summary>
		/// The chained constructor loads first, so parent is still null while Load runs.
		/// </summary>
		public GlobaleOption(User User, int ID, GlobaleOption Parent) : this(User, ID)
		{
			this.parent = Parent;
		}

		public LaufendeNummer Nummer
		{
			get { return nummer; }
		}
		public Lieferant Hersteller
		{
			get
			{
				// Die Objekte laden wenn sie noch nicht geladen sind.
				if (this.hersteller == null && this.herstellerID != 0)
					this.hersteller = new Lieferant(this.herstellerID);

				return hersteller;
			}

			set
			{
				// Null and the already assigned instance are ignored, so this setter never clears
				// the manufacturer, and only a different object marks the option dirty.
				if (value != null && !object.ReferenceEquals(value, this.hersteller))
				{
					this.hersteller = value;
					this.herstellerID = value.ID;
					this.dirty = true;
				}
			}
		}

		public List<GlobalerWert> OptionsWerte
		{
			get
			{
				if (this.optionsWerte == null)
				{
					List<int> optsWrtIDs = dbConn.getSingleColumn_Int32("SELECT WerteID FROM GlobaleWerte WHERE OptionenID="
						+ this.optionenID.ToString());

					// The list is assigned before the loop because each GlobalerWert loaded here
					// adds itself to this field in its constructor, which is why the created
					// objects are not stored by the loop.
					this.optionsWerte = new List<GlobalerWert>();

					foreach (int id in optsWrtIDs)
						new GlobalerWert(user, this, id);
				}

				return this.optionsWerte;
			}
		}
		public GlobaleOption FolgeOption
		{
			get
			{
				if (this.folgeOption != null)
					return folgeOption;

				if (this.folgeOptionID == 0)
					return null;

				// Cycle check, for example A(1) → B(2) → A(1): A creates B with parent A, B
				// creates a second A with parent B, and that second A's getter finds ID 1 among
				// its ancestors and throws. The repeated option is thus built once before the
				// error occurs.
				for (GlobaleOption getOption = this.parent; getOption != null; getOption = getOption.parent)
				{
					if (getOption.optionenID == this.optionenID)
						throw new Exception(Sprachtools.Translate("In der Auswertung der Folgeoptionen wurde ein Zirkelverweis festgestellt!"));
				}

				this.folgeOption = new GlobaleOption(this.user, this.folgeOptionID, this);
				return this.folgeOption;
			}
			set
			{
				this.folgeOption = value;
				// Only the reference and its ID change here; nothing reaches the database until
				// Save.
				this.folgeOptionID = this.folgeOption == null ? 0 : this.folgeOption.optionenID;
			}
		}

		#region Felder

		public bool IsDeleted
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
				return this.isnew;
			}
		}
		public bool Modified
		{
			get
			{
				return this.dirty;
			}
		}

		public int ID
		{
			get
			{
				return this.optionenID;
			}
		}
		public int Position
		{
			get
			{
				return this.position;
			}
			set
			{
				if (this.position != value)
				{
					this.position = value;
					this.SetModified();
				}
			}
		}
		public int Stellen
		{
			get
			{
				return this.stellen;
			}
			set
			{
				if (this.stellen != value)
				{
					this.stellen = value;
					this.SetModified();
				}
			}
		}

		public int WarengruppeID
		{
			get
			{
				return this.warengruppeID;
			}
			set
			{
				if (this.warengruppeID != value)
				{
					this.warengruppeID = value;
					this.SetModified();
				}
			}
		}

		public string Bemerkung
		{
			get
			{
				return this.bemerkung;
			}
			set
			{
				if (this.bemerkung != value)
				{
					this.bemerkung = value;
					this.SetModified();
				}
			}
		}
		public string Bezeichnung
		{
			get
			{
				return this.bezeichnung;
			}
			set
			{
				if (this.bezeichnung != value)
				{
					this.bezeichnung = value;
					this.SetModified();
				}
			}
		}
		#endregion Felder


		public void Delete()
		{
			// The values are copied to an array first because each GlobalerWert.Delete removes
			// itself from OptionsWerte, which would otherwise shrink the list being walked.
			GlobalerWert[] arWerte = new GlobalerWert[this.OptionsWerte.Count];

			this.OptionsWerte.CopyTo(arWerte, 0);
			for (int i = 0; i != arWerte.Length; i++)
			{
				arWerte[i].Delete();
			}

			this.dbConn.DeleteRow("GlobaleOptionen", "OptionenID=" + this.optionenID.ToString());
			this.deleted = true;
		}

		#region Überschreibungen aus object
		/// <summary>
		/// Equality and hash code use only the database ID, so two instances loaded separately for
		/// the same row compare equal.
		/// </summary>
		public override bool Equals(object Obj)
		{
			GlobaleOption opt = Obj as GlobaleOption;
			if (opt == null)
				return false;

			return this.ID == opt.ID;
		}
		public override int GetHashCode()
		{
			return this.ID;
		}
		#endregion Überschreibungen aus object

		private void Load(int ID)
		{
			this.optionenID = ID;

			using (IDataReaderEx readEx = this.dbConn.getResultReaderEx(string.Format("SELECT {0} FROM {1} WHERE {2}", "*", "globaleoptionen", "OptionenID=" + ID.ToString())))
			{
				if (!readEx.Read())
				{
					readEx.Close();

					throw new ApplicationException(Sprachtools.Translate("Die Option wurde nicht gefunden"));
				}

				this.stellen = readEx.GetInt32("Stellen");
				this.position = readEx.GetInt32("Position");
				this.bezeichnung = readEx.GetString("aBez");
				this.bemerkung = readEx.GetString("aBemerkung");
				// A stored 0 is read back as the article category.
				this.warengruppeID = readEx.GetNullsafeInt("WarengruppeID");
				if (this.warengruppeID == 0)
					this.warengruppeID = (int)KategorieTyp.Artikel;
				this.herstellerID = readEx.GetNullsafeInt("HerstellerID");
				this.folgeOptionID = readEx.GetNullsafeInt("FolgeOptionenID");

				string akt_nr = readEx.GetString("aNummer");
				// The number object is created with the stored number, so it holds this option's
				// existing number instead of drawing a new one.
				this.nummer = new LaufendeNummer(this.dbConn, "aOptionsNr", "GlobaleOptionen", "aNummer", akt_nr);
			}

			this.isnew = false;
			this.dirty = false;
		}


		/// <summary>
		/// Verwirft alle seit dem letztem Speichern durchgeführten Änderungen.
		/// </summary>
		public void Discard()
		{
			// A new option's row was inserted by the constructor, so discarding deletes it; for a
			// saved option only the flag is cleared, and the fields keep their current values.
			if (this.isnew)
				this.Delete();

			this.dirty = false;
		}

		/// <summary>
		/// Speichert die Option.
		/// </summary>
		public void Save()
		{
			// Writes all columns at once. The article category goes back to 0, and HerstellerID
			// becomes NULL when no manufacturer is known; reading Hersteller here may load the
			// Lieferant first.
			this.dbConn.UpdateValues("GlobaleOptionen", "OptionenID=" + this.optionenID.ToString(),
				new Parameter("aBez", this.Bezeichnung), new Parameter("aBemerkung", this.Bemerkung),
				new Parameter("WarengruppeID", this.WarengruppeID == (int)KategorieTyp.Artikel ? 0 : this.warengruppeID),
				new Parameter("HerstellerID", this.Hersteller == null ? null : this.Hersteller.ID),
				new Parameter("FolgeOptionenID", this.folgeOptionID), new Parameter("aNummer", this.Nummer),
				new Parameter("Position", this.Position), new Parameter("Stellen", this.Stellen));

			this.isnew = false;
			this.dirty = false;
		}

		/// <summary>
		/// Markiert die Option als dirty.
		/// </summary>
		public void SetModified()
		{
			this.dirty = true;
		}

		public override string ToString()
		{
			return this.Bezeichnung;
		}

		/// <summary>
		/// Gibt alle Optionen zurück.
		/// </summary>
		public static IList GetAlleOptionen()
		{
			// Uses the current connection and current user rather than an instance. Each ID
			// arrives as a string and is parsed, and every option is then loaded with its own
			// query.
			IList lstOpt = DbConnection.Current.getSingleColumn("SELECT OptionenID FROM GlobaleOptionen");
			ArrayList arOut = new ArrayList();

			foreach (String id in lstOpt)
			{
				arOut.Add(new GlobaleOption(User.Current, int.Parse(id)));
			}

			return arOut;
		}
	}
}
