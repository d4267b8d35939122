/*
 * Hands out running numbers for a designation by reading its counter row from laufendenummern,
 * using aBez as the key. When Hochsetzen is set, the constructor increments the counter value
 * until that value is no longer used in the given table and field, optionally narrowed by an extra
 * condition. Save writes a number back as the new counter through Laufnummer.SetNummer.
 * Save(string) first checks a user-chosen number against the row's maxlen, then advances the
 * counter only in certain cases. The static helpers read the alpha flag or the largest value in a
 * column directly.
 */
using System;
using System.Data;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.LaufendeNummern
{
	/// <summary>
	/// Vergibt Laufende Nummern mit Alpha Zeichen.
	/// </summary>
	public class LaufnummerAlpha
	{
		private string nummernbez;
		private string tablename;
		private string fieldname;
		/// <summary>
		/// origlfdnr holds the counter value as read; orignummer holds the value left after used
		/// numbers were skipped. Save(string) compares both to decide whether to advance the stored
		/// counter.
		/// </summary>
		private string origlfdnr;
		private string orignummer;

        /// <summary>
        /// Only Nummer is set here. nummernbez and both original values stay null, and IsAlpha and
        /// LengthNummer keep their defaults.
        /// </summary>
        public LaufnummerAlpha(string Nummer)
        {
            this.Nummer = Nummer;
        }

		/// <summary>
		/// The result of the NummerTyp's ToString, which is its bez string, becomes the aBez key.
		/// </summary>
		public LaufnummerAlpha(NummerTyp Typ, string Tablename, string Fieldname, string Cond = null, bool Hochsetzen = true) : this(Typ.ToString(), Tablename, Fieldname, Cond, Hochsetzen)
		{
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="Nummernbez">Bezeichnung der Nummer (z.B. Artikelnummer)</param>
		/// <param name="Tablename">Aktuelle Tabelle, in der die Nummer enthalten ist (z.B. artikel)</param>
		/// <param name="Fieldname">Aktuelles Feld, in dem die Nummer enthalten ist (z.B. anummer)</param>
		/// <param name="Cond">Zusätzliche Bedingungen</param>
		public LaufnummerAlpha( string Nummernbez, string Tablename, string Fieldname, string Cond = null, bool Hochsetzen = true)
		{
            // The condition is wrapped in an AND clause that NummerIstFrei appends after its
            // WHERE. A null Cond is concatenated there as an empty string.
            if (Cond != null)
                Cond = $"AND ({Cond})";

			nummernbez = Nummernbez;
			tablename = Tablename;
			fieldname = Fieldname;

			Laufnummer LfNummer = null;
		
			using(DatabaseLibrary.IDataReaderEx reader=DatabaseLibrary.DbConnection.Current.Datenbankverbindung.getResultReaderEx("SELECT * FROM laufendenummern WHERE aBez="+DatabaseLibrary.DbTools.ValueToDBValue(nummernbez)))
			{
				if((reader.Read()))
				{
					LfNummer=new Laufnummer(reader.GetString("aBez"),reader.GetString("aBeschreibung"),reader.GetString("aWert"),
						reader.GetBoolean("bAlpha"),reader.GetBoolean("bAllowAlpha"),reader.GetInt32("maxLen"),(NummernKategorie)reader.GetInt32("eKategorie"),
						reader.GetInt32("nummernindex"));

					if(!LfNummer.Alpha)
					{
						LfNummer.EnsureNumerical();
					}

                    // This is set only when a row exists; otherwise it stays 0.
                    LengthNummer = reader.GetInt32("maxLen");
				}
			}

			// When there is no row for this designation, the record comes from
			// Laufnummer.CreateLaufendeNummer instead.
			if(LfNummer == null)
			{
				LfNummer = Laufnummer.CreateLaufendeNummer(nummernbez);
			}

			IsAlpha=LfNummer.Alpha;
			Nummer=LfNummer.Nummer;

			origlfdnr = Nummer;

			// The loop ends only once NummerIstFrei finds no row with the value. When Hochsetzen
			// is false, the counter value is taken without a check, so orignummer equals
			// origlfdnr.
			if (Hochsetzen)
				while(!NummerIstFrei(tablename,fieldname,Nummer,Cond))
					Nummer=Laufnummer.Increment(Nummer);

			orignummer=Nummer;
		}

        public bool IsAlpha { get; set; }

        public int LengthNummer { get; set; }

		public string Nummer { get; set; }


        #region Private Methoden
        private bool NummerIstFrei(string Tablename, string Fieldname, string Nummer, string Cond)
		{
			// A number counts as free when COUNT(*) is 0. With Cond "x=1", the query ends in WHERE
			// field=value AND (x=1).
			return (Convert.ToInt32(DatabaseLibrary.DbConnection.Current.Datenbankverbindung.getScalar("SELECT COUNT(*) FROM "+Tablename+" WHERE "+Fieldname+"="+DatabaseLibrary.DbTools.ValueToDBValue(Nummer)+" "+Cond))==0);
		}
		#endregion

		#region Public Methoden
		/// <summary>
		/// This stores Nummer itself as the counter value, whereas Save(string) stores the number
		/// that follows it.
		/// </summary>
		public void Save() 
		{
			Laufnummer.SetNummer(Nummer,nummernbez);
		}

		/// <summary>
		/// Speichert eine bestimmte Laufende Nummer in der Datenbank oder hebt sie hoch falls sie bereits verwendet wurde.
		/// </summary>
		/// <param name="Newnummer">Die neue Nummer</param>
		public void Save(string Newnummer) 
		{
			Nummer=Newnummer.Trim();

			if(Nummer=="") 
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Nummer darf nicht leer sein"));

			string tmpnr="";

			using(DatabaseLibrary.IDataReaderEx reader=DbConnection.Current.getResultReaderEx("SELECT * FROM laufendenummern WHERE aBez="+DbTools.ValueToDBValue(nummernbez)))
			{
				if((reader.Read())) 
				{
					tmpnr=reader.GetString("aWert");

					int maxlen=reader.GetInt32("maxlen");

					// A maxlen of 0 means no limit. With a maxlen of 6, a 7-character number
					// throws.
					if((maxlen!=0)&&(Nummer.Length>maxlen)) 
                        throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Nummer {0} darf maximal {1} Zeichen lang sein.", Nummer.ToString(), maxlen));
				}
			}
			
			// The counter moves past Nummer when the number is alpha. It also moves when both of
			// these hold: the stored counter still equals the value read at construction, and the
			// caller kept the proposed number. Otherwise the stored counter is left as it is. If
			// no row was read, tmpnr stays empty.
			if( IsAlpha || (tmpnr == origlfdnr && Nummer == orignummer))
				Laufnummer.SetNummer(Laufnummer.Increment(Nummer),nummernbez);
		}

		/// <summary>
		/// This works on the given Bez, not on this instance's designation. Turning AllowAlpha off
		/// also clears bAlpha, so a row is not left alpha while alpha is disallowed.
		/// </summary>
		public void SetAllowAlpha(string Bez, bool AllowAlpha) 
		{
			DbConnection.Current.UpdateValues("laufendenummern","aBez='"+DbTools.Escape(Bez)+"'",new Parameter("bAllowAlpha",AllowAlpha));

			if(!AllowAlpha) 
				DbConnection.Current.UpdateValues("laufendenummern","aBez='"+DbTools.Escape(Bez)+"'",new Parameter("bAlpha",false));
		}

		#region statische Methoden
		public static bool GetIsSetToAlphaFromDB(string Tablename)
		{
			bool Alpha=false;
			// The argument is compared with aBez; the method returns false when no row matches.
			using(DatabaseLibrary.IDataReaderEx reader = DbConnection.Current.getResultReaderEx("SELECT bAlpha FROM laufendenummern WHERE aBez='"+DbTools.Escape(Tablename)+"'")) 
			{
				if(reader.Read()) 
					Alpha=reader.GetBoolean(0);
			}
			return Alpha;
		}

		public static string GetMaxValue(string Tablename,string Fieldname)
		{
			using(DatabaseLibrary.IDataReaderEx reader = DbConnection.Current.getResultReaderEx("SELECT MAX("+Fieldname+") AS maxvalue FROM "+Tablename)) 
			{
				if(reader.Read()) 
					return reader.GetString("maxvalue");
			}
			return String.Empty;
		}

		public static string GetMaxValueIntFromVarchar(string Tablename,string Fieldname)
		{
			// Limiting the query to the longest values makes the string MAX behave numerically for
			// digit strings of different lengths. For "9" and "10", a plain MAX gives "9", but
			// this query gives "10".
			using(DatabaseLibrary.IDataReaderEx reader=DbConnection.Current.getResultReaderEx("SELECT MAX("+Fieldname+") AS MaxValue"+" FROM "+Tablename+" WHERE LENGTH("+Fieldname+")=(SELECT MAX(LENGTH("+Fieldname+")) FROM "+Tablename+")"))
			{

				if(reader.Read())
				{
                    return reader.GetString("MaxValue");
				}
			}
			return "";
		}
		#endregion
		#endregion
	}
}
