/*
 * Represents a raw-material price row in rohstoffpreise. It can be loaded by ID or by description,
 * and Save inserts or updates depending on whether id is a valid ID. GetAll reads every row into a
 * static array that is replaced on each call, and GetByID scans a fresh GetAll result. The
 * Modified flag changes only through SetModified and Discard; Save neither reads nor resets it,
 * and does not set the change date itself.
 */
using System;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Stammdaten.Rohstoffpreise
{
    public class Rohstoffpreis : IDatensatz, IDatenbankZeile
	{
		/// <summary>
		/// Replaced on every GetAll call, so callers that keep a previous array do not see later
		/// reloads.
		/// </summary>
		private static Rohstoffpreis[] liste = null;
		private DatabaseLibrary.ZephirDate letzteÄnderung;
		private bool modified;
		private decimal aufschlag;
		private decimal wert;
		private int id;
		private string bezeichnung;
		/// <summary>
		/// Starts at 1, so a per-kilogram divisor of zero is avoided even before anything is
		/// loaded.
		/// </summary>
		private decimal proKilogramm = 1;

        public Rohstoffpreis() : base()
        {

        }
		public Rohstoffpreis( int ID) : base()
		{
			this.id = ID;
			
            // If no row matches, the other fields keep their defaults while id keeps the given
            // value.
            using (IDataReaderEx RD = DbConnection.Current.getResultReaderEx("SELECT * FROM rohstoffpreise WHERE RohstoffpreisID=" + this.ID.ToString()))
            {
                if (RD.Read())
                {
                    wert = RD.GetDecimal("fpWert");
                    aufschlag = RD.GetDecimal("fpAufschlag");
                    bezeichnung = RD.GetString("aBezeichnung");
                    proKilogramm = RD.GetDecimal("fpProKilogramm");
					letzteÄnderung = RD.GetZephirDate("dateLetzteAenderung");
				}
            }
        }

        public Rohstoffpreis(string Bezeichnung) : base()
        {
            // Matches by description. If no row is found, id stays at its default.
            IDataReaderEx RD = DbConnection.Current.getResultReaderEx("SELECT * FROM rohstoffpreise WHERE aBezeichnung=" + DbTools.ValueToDBValue(Bezeichnung));

            using (RD)
            {
                if (RD.Read())
                {
                    id = RD.GetInt32("RohstoffpreisID");
                    wert = RD.GetDecimal("fpWert");
                    aufschlag = RD.GetDecimal("fpAufschlag");
					bezeichnung = RD.GetString("aBezeichnung");
                    proKilogramm = RD.GetDecimal("fpProKilogramm");
					letzteÄnderung = RD.GetZephirDate("dateLetzteAenderung");
				}
            }
        }

		public DatabaseLibrary.ZephirDate LetzteÄnderung
		{
			get
			{
				return letzteÄnderung;
			}
			set
			{
				letzteÄnderung = value;
			}
		}
		/// <summary>
		/// Sagt aus ob es ein neuer Datensatz ist, der noch nicht gespeichert wurde.
		/// </summary>
		public bool IsNew
		{
			get
			{
				return !id.IsValidID();
			}
		}

		/// <summary>
		/// Sagt aus ob der Datensatz verändert wurde.
		/// </summary>
		public bool Modified
		{
			get
			{
				return modified;
			}
		}
		public decimal Aufschlag
		{
			get
			{
				return aufschlag;
			}
			set
			{
				// Rounds to two decimals with Math.Round's default banker's rounding, so 1.235
				// becomes 1.24 and 1.245 becomes 1.24.
				aufschlag = Math.Round(value,2);
			}
		}
		public decimal ProKilogramm
		{
			get
			{
				// A zero value is replaced by 1 on read and written back to the field. Save uses
				// the field directly, so a zero is saved only if the getter was never read.
				if (proKilogramm == 0)
					proKilogramm = 1;

				return proKilogramm;
			}
			set
			{
				proKilogramm = value;
			}
		}
		public decimal Wert
		{
			get
			{
				return wert;
			}
			set
			{
				wert = value;
			}
		}

		public int ID
		{
			get { return id; }
			set { id = value; }
		}

		public string Bezeichnung
		{
			get { return bezeichnung; }
			set { bezeichnung = value; }
		}

		public void Delete()
		{
			try
			{
				DbConnection.Current.DeleteRow("rohstoffpreise", "RohstoffpreisID=" + ID.ToString());
			}
			catch(ZephirDuplicateEntryException dex)
			{
				// A ZephirDuplicateEntryException from the delete is reported as a translated
				// ApplicationException that keeps the original as the inner exception.
				throw new ApplicationException(Sprachtools.Translate("Dieser Rohstoff kann nicht gelöscht werden da er bereits verwendet wird"), dex);
			}
		}

		public void Discard()
		{
			modified = false;
		}

		public void Save()
		{
			ParameterArray Felder = new ParameterArray();

			// All five columns are written on both insert and update; LetzteÄnderung is saved
			// exactly as it was last assigned.
			Felder.AddRange
				(
				new Parameter("aBezeichnung", bezeichnung),
				new Parameter("fpWert", wert),
				new Parameter("fpProKilogramm", proKilogramm),
                new Parameter("dateLetzteAenderung", letzteÄnderung),
                new Parameter("fpAufschlag", aufschlag)
				);

			if (IsNew)
			{
				// Stores the generated key, so later saves take the update path.
				id = DbConnection.Current.InsertValues_ID("rohstoffpreise", Felder);
			}
			else
			{
				DbConnection.Current.UpdateValues("rohstoffpreise", "RohstoffpreisID=" + id.ToString(), Felder); 
			}
		}

		public void SetModified()
		{
			modified = true;
		}
		public override string ToString()
		{
			return bezeichnung;
		}

		public static Rohstoffpreis[] GetAll()
		{
            using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx("SELECT * FROM rohstoffpreise"))
            {
                // Sized from rd.Rows before reading, and the loop fills it in order.
                liste = new Rohstoffpreis[rd.Rows];

                int i = 0;

                while (rd.Read())
                {
                    Rohstoffpreis r = new Rohstoffpreis();
                    r.ID = rd.GetInt32("RohstoffpreisID");
                    r.Wert = rd.GetDecimal("fpWert");
                    // Going through the setters rounds Aufschlag here, whereas both loading
                    // constructors assign the raw value.
                    r.Aufschlag = rd.GetDecimal("fpAufschlag");
                    r.Bezeichnung = rd.GetString("aBezeichnung");
                    r.ProKilogramm = rd.GetDecimal("fpProKilogramm");
					r.LetzteÄnderung = rd.GetZephirDate("dateLetzteAenderung");
					liste[i++] = r;
                }
            }

            return liste;
		}

		public static Rohstoffpreis GetByID(int ID)
		{
			// Re-reads the whole table on every call and returns null when no ID matches.
			Rohstoffpreis[] list = GetAll();

			foreach(Rohstoffpreis pay in list)
			{
				if (pay.ID == ID)
				{
					return pay;
				}
			}

			return null;
		}
	}
}
