/*
 * Manages named number ranges stored as rows of the laufendenummern table, keyed by aBez, whose
 * aWert column holds the counter value, and works out the next free number for a document or
 * booking. A Laufnummer instance mirrors one row: GetAll and GetByBezeichnung read rows into
 * instances, and Save writes one back. The static GetLaufendeNummer overloads read aWert and check
 * whether that value is already used in the target table column. If it is, they search for the
 * smallest gap above it and bump the result with Increment; they never advance the stored counter.
 * GetBuchungsnummer finds the next booking number per year and, when MRLVerwenden is set, reserves
 * it in buchungsnummern_pool. LöscheNummer and SetNummer move the stored counter back or overwrite
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using DatabaseLibrary;
using MC = DatabaseLibrary.Dal;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.LaufendeNummern
{
	/// <summary>
	/// One row of laufendenummern; the constructor only copies values and does not touch the
	/// database.
	/// </summary>
	public class Laufnummer
	{
		#region ▄▄▄ Konstruktor ▄▄▄

		public Laufnummer(string Bezeichnung, string Beschreibung, string Nummer, bool Alpha, bool AllowAlpha, int MaxLength, NummernKategorie Kategorie, int Index)
		{
			this.Bezeichnung = Bezeichnung;
			// An empty Beschreibung falls back to Bezeichnung, so a named range always has display
			// text; a null Beschreibung is kept as null.
			this.Beschreibung = (Beschreibung == "") ? Bezeichnung : Beschreibung;
			this.Alpha = Alpha;
			this.MaxLength = MaxLength;
			this.Nummer = Nummer;
			this.Kategorie = Kategorie;
			this.Index = Index;
			this.AllowAlpha = AllowAlpha;
		}

		#endregion

		#region ▄▄▄ Eigenschaften ▄▄▄

		/// <summary>
		/// Bezeichnung der laufenden Nummer
		/// </summary>
		public string Bezeichnung
		{
			// Get-only, so Bezeichnung, the key Save uses to find the row, can only be set by the
			// constructor.
			get;
		}

		/// <summary>
		/// Kategorie der laufenden Nummer
		/// </summary>
		public NummernKategorie Kategorie { get; set; }
		
		/// <summary>
		/// Gebe an, ob die Nummer in der Oberfäche vom Bediener selbst vergeben werden darf.
		/// </summary>
		public bool AllowAlpha { get; set; }

		/// <summary>
		/// Ist die laufende nummer alphanumerisch?
		/// </summary>
		public bool Alpha { get; set; }

		/// <summary>
		/// Index der laufenden Nummer in der Datenbank Tabelle Laufendenummern
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// Maximal Anzahl der Stellen der laufenden Nummer
		/// </summary>
		public int MaxLength { get; set; }

		/// <summary>
		/// Beschreibung zur laufenden Nummer
		/// </summary>
		public string Beschreibung
		{
			get;
		}

		/// <summary>
		/// laufende Nummer
		/// </summary>
		public string Nummer
		{
			get;
			set;
		}


		/// <summary>
		/// Entfernt allen Schrott aus der Nummer
		/// </summary>
		public void EnsureNumerical()
		{
			// Keeps only the ASCII digits 0 to 9 in their order, e.g. "RE-12/3" becomes "123"; if
			// none remain, the number is reset to "1". Nummer must not be null, since its Length
			// is read.
			string ret = "";
			for (int i = 0; i < Nummer.Length; ++i)
			{
				char e = Nummer[i];
				if (e >= '0' && e <= '9')
					ret += Nummer[i];
			}
			Nummer = ret == "" ? "1" : ret;
		}

		/// <summary>
		/// Speichern Sie das Objekt in der Datenbank
		/// </summary>
		/// <param name="MitBeschreibung">Wenn true sowohl die Nummer als auch die Beschreibung aktualisiert werden</param>
		public void Save(bool MitBeschreibung = false)
		{
			// aWert, bAlpha and maxlen are always written; Kategorie, Index and AllowAlpha are
			// never saved by this method.
			ParameterArray prms = new ParameterArray { new Parameter("aWert", Nummer), new Parameter("bAlpha", Alpha), new Parameter("maxlen", MaxLength) };

			if (MitBeschreibung)
				prms.Add(new Parameter("aBeschreibung", Beschreibung));

			// The row is chosen by Bezeichnung, rendered into the WHERE text through
			// DbTools.ValueToDBValue.
			DbConnection.Current.UpdateValues("laufendenummern", "aBez=" + DbTools.ValueToDBValue(Bezeichnung), prms.ToArray());
		}

		#endregion
		
		#region ▄▄▄ Methoden ▄▄▄

		/// <summary>
		/// Erstelle eine neue laufende Nummer 
		/// </summary>
		internal static Laufnummer CreateLaufendeNummer(string LaufendeNummerBez)
		{
			// The insert writes only aBez, aBeschreibung, aWert "1" and bAlpha false; MaxLength
			// 20, AllowAlpha true, category Belege and index 0 exist only on the returned object,
			// not in the inserted row.
			string Nummer = "1";
			bool Alpha = false;
			int MaxLength = 20;
			DbConnection dah = DatabaseLibrary.DbConnection.Current;
			dah.InsertValues("laufendenummern", new Parameter("aBez", LaufendeNummerBez)
			, new Parameter("aBeschreibung", LaufendeNummerBez), new Parameter("aWert", Nummer), new Parameter("bAlpha", Alpha));
			return new Laufnummer(LaufendeNummerBez, LaufendeNummerBez, Nummer, Alpha, true, MaxLength, NummernKategorie.Belege, 0);
		}

		/// <summary>
		/// Lade alle verfügbaren laufenden Nummern
		/// </summary>
		public static Laufnummer[] GetAll()
		{
			List<Laufnummer> ln = new List<Laufnummer>();
			// Rows are sorted by the stored aBeschreibung before it is translated, so the array
			// order follows the untranslated text.
			using (IDataReaderEx read = DbConnection.Current.getResultReaderEx("SELECT * FROM laufendenummern ORDER BY aBeschreibung"))
			{
				while (read.Read())
				{
					// eKategorie is cast straight to NummernKategorie, so a stored value outside
					// the enum still yields an instance carrying that raw value.
					ln.Add(new Laufnummer(
						read.GetString("aBez")
						, Sprachtools.TranslateVar(read.GetString("aBeschreibung"))
						, read.GetString("aWert")
						, read.GetBoolean("bAlpha")
						, read.GetBoolean("bAllowAlpha")
						, read.GetInt32("maxlen")
						, (NummernKategorie)read.GetInt32("eKategorie")
						, read.GetInt32("NummernIndex")));
				}
			}
			return ln.ToArray();
		}

		/// <summary>
		/// Lade die Instanz der LaufendeNummer.Laufnummer
		/// </summary>
		/// <param name="Bezeichnung">Die Bezeichnung der zu ladenden laufenden Nummer</param>
		public static Laufnummer GetByBezeichnung(string Bezeichnung)
		{
			// Reads and builds every row on each call and compares case-sensitively with string
			// ==; returns null when no aBez matches.
			foreach (var l in GetAll())
				if (l.Bezeichnung == Bezeichnung)
					return l;

			return null;
		}

		/// <summary>
		/// Die aktuell zu vergebende Buchungsnummer für das übergebene Jahr.
		/// </summary>
		public static Int32 GetBuchungsnummer(int JahrID)
		{
			try
			{
				DbConnection Current = global::DatabaseLibrary.DbConnection.Current;
				Int32 ret = 0;
				// Finds a booking of year JahrID whose successor number is not used in that year
				// and takes that number plus one, from the first such row the database yields.
				// Example: bookings 1, 2, 3 and 7 give 4 if the row for 3 comes first.
				string sql = "SELECT X.Nummer +1 AS Nr FROM buchung X LEFT JOIN buchungsperiode bp2 ON bp2.PeriodeID=X.PeriodeID"
				+ string.Format(" WHERE bp2.JahrID={0} AND NOT EXISTS", JahrID)
				+ "(SELECT Y.Nummer FROM buchung Y LEFT JOIN buchungsperiode bp ON bp.PeriodeID=Y.PeriodeID"
				+ string.Format(" WHERE y.Nummer=x.Nummer+1 AND bp.JahrID={0}", JahrID) + ") LIMIT 1";
				// Counts bookings numbered 1 in the year, so that 1 can be preferred when it is
				// free.
				string sql2 = "SELECT COUNT(Y.Nummer) FROM buchung Y LEFT JOIN buchungsperiode bp ON bp.PeriodeID=Y.PeriodeID"
								+ string.Format(" WHERE y.Nummer=1 AND bp.JahrID={0}", JahrID);

				IList l = Current.getSingleColumn_Int32(sql);
				// With no bookings in the year the list is empty and ret stays 0, which is
				// returned unchanged unless MRLVerwenden is set.
				if (l != null && l.Count == 1)
				{
					ret = Convert.ToInt32(l[0]);
					// A gap result of 2 with no booking 1 in the year means 1 is free, so 1 is
					// used instead.
					if (ret == 2)
					{
						l = Current.getSingleColumn_Int32(sql2);
						if (l != null && l.Count == 1 && (Convert.ToInt32(l[0]) == 0))
							ret = 1;
					}
				}
				// With MRLVerwenden set, a number is only returned after a row (Buchungsnummer,
				// Jahr) was inserted into buchungsnummern_pool, so the insert acts as the
				// reservation; any exception from an insert counts as the number being taken.
				if (WindowsControlLibrary.Base.Helper.MRL_Base.MRLVerwenden)
				{
					bool erg = false;
					try
					{
						Current.InsertValues("buchungsnummern_pool", new Parameter("Buchungsnummer", ret), new Parameter("Jahr", JahrID));
						erg = true;
					}
					catch
					{
						erg = false;
					}

					if (erg)
						return ret;

					// Second attempt: the highest booking number of the year plus one, or 1 when
					// the year has none.
					string sql3 = "SELECT IFNULL(MAX(Y.Nummer) +1, 1) FROM buchung Y LEFT JOIN buchungsperiode bp ON bp.PeriodeID=Y.PeriodeID"
								+ string.Format(" WHERE bp.JahrID={0}", JahrID);

					l = Current.getSingleColumn_Int32(sql3);
					if (l != null && l.Count == 1)
					{
						try
						{
							ret = Convert.ToInt32(l[0]);
						}
						catch
						{
							// A value that cannot be converted falls back to 2.
							ret = 2;
						}
					}

					try
					{
						Current.InsertValues("buchungsnummern_pool", new Parameter("Buchungsnummer", ret), new Parameter("Jahr", JahrID));
						erg = true;
					}
					catch
					{
						erg = false;
					}

					if (erg)
						return ret;

					// Last resort: tries the next 100 numbers after ret one by one, advancing ret
					// together with i, e.g. ret 50 tries 51 to 150, and returns the first one
					// whose pool insert succeeds.
					for (int i = ret + 1, ende = ret + 100; i <= ende; i++)
					{
						ret++;
						try
						{
							Current.InsertValues("buchungsnummern_pool", new Parameter("Buchungsnummer", ret), new Parameter("Jahr", JahrID));
							erg = true;
						}
						catch
						{
							erg = false;
						}

						if (erg)
							return ret;
					}
					// Reached only when all 100 inserts in the loop failed.
					throw new ApplicationException(Sprachtools.Translate("Es wurde leider keine freie Buchungsnummer gefunden. Mindestens 100 Buchungen finden gerade statt.\nVersuchen Sie es später erneut."));

				}
				return ret;

			}
			catch (Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// statische Methode, um die nächste freie laufende Nummer zu ermitteln
		/// </summary>
		/// <param name="Table">Tabelle in der gespeichert werden soll Dal.Table</param>
		/// <param name="Field">Spalte in der gespeichert werden soll Dal.TableColumn</param>
		/// <param name="Cond">eine weitere Spalte für die Abfrage (optional)</param>
		/// <param name="Val">Inhalt der Cond-Spalte für die Abfrage (opt.)</param>
		public static string GetLaufendeNummer(string LaufendeNummerBez, DatabaseLibrary.Dal.Table Table, DatabaseLibrary.Dal.TableColumn Field, DatabaseLibrary.Dal.TableColumn Cond = null, int Val = 0)
		{
			// Reads aWert as the start value inside a transaction that is committed at the end;
			// nothing here writes the counter back.
			DbConnection dah = DatabaseLibrary.DbConnection.Current;
			System.Data.IDbTransaction tra = dah.BeginTransaction();
			string ret;
			string swert = dah.gettext("SELECT aWert FROM laufendenummern WHERE aBez=?", new Parameter("aBez", LaufendeNummerBez));
			// The Dal column operators build the WHERE condition; the query only asks whether the
			// start value is already used, limited to rows with Cond equal to Val when Cond is
			// given.
			MC.SelectQuery q = new MC.SelectQuery().Select(Field).From(Table);
			if (Cond != null)
			{
				q.Where(Field == swert & Cond == Val);
			}
			else
			{
				q.Where(Field == swert);
			}
			// If the start value is unused, it is returned as is.
			if (dah.gettext(q.QueryString) == null)
			{
				ret = swert;
			}
			else
			{
				string field = Field.ColumnName;
				string table = Table.TableName;
				string Cond1, sql2, sql3;
				if (Cond != null)
				{
					// The condition is applied to both sides of the self join, so gaps are only
					// looked for among rows with the same Cond value.
					string Cond2 = Cond.ColumnName + "=" + DbTools.ValueToDBValue(Val);
					sql2 = "AND (t1." + Cond2 + ")";
					Cond1 = "AND (t1." + Cond2 + " AND t2." + Cond2 + ")";
				}
				else
				{
					Cond1 = "";
					sql2 = "";
				}
				// Self join: the smallest t1 value not below the start value whose successor is
				// missing marks the end of the first unbroken run, and Increment then yields the
				// gap. Example: start 100 with 100, 101, 102 and 105 present gives 102, then
				// "103".
				sql3 = "SELECT MIN(t1." + field + ") FROM " + table + " AS t1 LEFT JOIN " + table + " AS t2 ON t2." + field + "=t1." + field
						+ "+1 " + Cond1 + " WHERE t1." + field + ">=? " + sql2 + " AND t2." + field + " IS NULL";
				ret = dah.gettext(sql3, new Parameter("aWert", swert));
				ret = Laufnummer.Increment(ret);

			}
			tra.Commit();

			return ret;
		}
		/// <summary>
		/// statische Methode, um die nächste freie laufende Nummer zu ermitteln
		/// </summary>
		/// <param name="Table">Tabelle in der gespeichert werden soll Dal.Table</param>
		/// <param name="Field">Spalte in der gespeichert werden soll Dal.TableColumn</param>
		/// <param name="Cond">eine weitere Spalte für die Abfrage (optional)</param>
		/// <param name="Val">Inhalt der Cond-Spalte für die Abfrage (opt.)</param>
		/// <param name="Datum">Datum für welches eine freie Nr benötigt wird</param>
		/// <param name="NummernvergabeartID">Kann durch MRL vorgegeben werden oder vom Anwender gesetzt werden. Sollte zumindest initialisiert sein.</param>
		public static string GetLaufendeNummer(string LaufendeNummerBez, DatabaseLibrary.Dal.Table Table, DatabaseLibrary.Dal.TableColumn Field, DatabaseLibrary.Dal.TableColumn Cond, int Val, ZephirDate Datum, ref int NummernvergabeartID)
		{
			// NummernvergabeartID selects the assignment mode and may be changed for the caller
			// when the user ticks the dialog option below.
			var nvm = Nummervergabe.GetByID(NummernvergabeartID);
			DbConnection dah = DatabaseLibrary.DbConnection.Current;
			System.Data.IDbTransaction tra = null;
			try
			{
				tra = dah.BeginTransaction();

				// Nummer ========
				string ret = "";
				string num = "";
				// Auch die negativen Werte von Rechnungsverkauf und Gutschrift werden auf den gleichen Hochzaehlerwert gemappt.
				string WertFürNummer = "";
				// A name ending in HB or FB loses that suffix, so both variants read the same
				// laufendenummern row; for the sale invoice and sale credit note types,
				// WertFürNummer receives the paired type so that both share one counter.
				if (LaufendeNummerBez.EndsWith("HB") || LaufendeNummerBez.EndsWith("FB"))
				{
					if (Val == (int)Enums.BelegartenHB.RechnungVerkauf)
						WertFürNummer = ((int)Enums.BelegartenHB.GutschriftVerkauf).ToString();
					if (Val == (int)Enums.BelegartenHB.GutschriftVerkauf)
						WertFürNummer = ((int)Enums.BelegartenHB.RechnungVerkauf).ToString();
					if (Val == (int)Enums.BelegartenFB.RechnungVerkauf)
						WertFürNummer = ((int)Enums.BelegartenFB.GutschriftVerkauf).ToString();
					if (Val == (int)Enums.BelegartenFB.GutschriftVerkauf)
						WertFürNummer = ((int)Enums.BelegartenFB.RechnungVerkauf).ToString();
					LaufendeNummerBez = LaufendeNummerBez.Substring(0, LaufendeNummerBez.Length - 2);
				}

				// Prüfung ob der Nummernkreis bereits angelegt ist
				num = dah.gettext("SELECT aWert FROM laufendenummern WHERE aBez=?", new Parameter("aBez", LaufendeNummerBez));
				// A missing row is created with aWert "1" only for the names listed in the switch;
				// for any other name num stays null.
				if (num == null)
				{
					const string tablename = "laufendenummern";
					switch (LaufendeNummerBez)
					{

						case "Stornorücknahme":
							DbConnection.Current.InsertValues(tablename, new Parameter("aBez", LaufendeNummerBez), new Parameter("aBeschreibung", "Stornierung RA"),
							new Parameter("aWert", "1"), new Parameter("bAlpha", false), new Parameter("maxlen", 0), new Parameter("eTyp", 0), new Parameter("eKategorie", 6), new Parameter("nummernindex", 18), new Parameter("bAllowAlpha", false));
							num = "1";
							break;
						case "VerschrottungEK":
							DbConnection.Current.InsertValues(tablename, new Parameter("aBez", LaufendeNummerBez), new Parameter("aBeschreibung", "Verschrottung EK"),
							new Parameter("aWert", "1"), new Parameter("bAlpha", false), new Parameter("maxlen", 0), new Parameter("eTyp", 0), new Parameter("eKategorie", 0), new Parameter("nummernindex", 21), new Parameter("bAllowAlpha", false));
							num = "1";
							break;
						case "VerschrottungVK":
							DbConnection.Current.InsertValues(tablename, new Parameter("aBez", LaufendeNummerBez), new Parameter("aBeschreibung", "Verschrottung VK"),
							new Parameter("aWert", "1"), new Parameter("bAlpha", false), new Parameter("maxlen", 0), new Parameter("eTyp", 0), new Parameter("eKategorie", 0), new Parameter("nummernindex", 21), new Parameter("bAllowAlpha", false));
							num = "1";
							break;
						case "VerbrauchsmeldungLKL":
							DbConnection.Current.InsertValues(tablename, new Parameter("aBez", LaufendeNummerBez), new Parameter("aBeschreibung", "Konsignationsverbrauch"),
							new Parameter("aWert", "1"), new Parameter("bAlpha", false), new Parameter("maxlen", 0), new Parameter("eTyp", 0), new Parameter("eKategorie", 0), new Parameter("nummernindex", 20), new Parameter("bAllowAlpha", false));
							num = "1";
							break;
						case "AbrufKKL":
							DbConnection.Current.InsertValues(tablename, new Parameter("aBez", LaufendeNummerBez), new Parameter("aBeschreibung", "Abruf KKL"),
							new Parameter("aWert", "1"), new Parameter("bAlpha", false), new Parameter("maxlen", 0), new Parameter("eTyp", 0), new Parameter("eKategorie", 6), new Parameter("nummernindex", 19), new Parameter("bAllowAlpha", false));
							num = "1";
							break;
						case "Stornoauftrag":
							DbConnection.Current.InsertValues(tablename, new Parameter("aBez", LaufendeNummerBez), new Parameter("aBeschreibung", "Stornierung"),
							new Parameter("aWert", "1"), new Parameter("bAlpha", false), new Parameter("maxlen", 0), new Parameter("eTyp", 0), new Parameter("eKategorie", 6), new Parameter("nummernindex", 17), new Parameter("bAllowAlpha", false));
							num = "1";
							break;
						case "Stornobestellung":
							DbConnection.Current.InsertValues(tablename, new Parameter("aBez", LaufendeNummerBez), new Parameter("aBeschreibung", "Stornierung"),
							new Parameter("aWert", "1"), new Parameter("bAlpha", false), new Parameter("maxlen", 0), new Parameter("eTyp", 0), new Parameter("eKategorie", 0), new Parameter("nummernindex", 16), new Parameter("bAllowAlpha", false));
							num = "1";
							break;
						case "Stornorückgabe":
							DbConnection.Current.InsertValues(tablename, new Parameter("aBez", LaufendeNummerBez), new Parameter("aBeschreibung", "Stornierung RA"),
							new Parameter("aWert", "1"), new Parameter("bAlpha", false), new Parameter("maxlen", 0), new Parameter("eTyp", 0), new Parameter("eKategorie", 0), new Parameter("nummernindex", 17), new Parameter("bAllowAlpha", false));
							num = "1";
							break;
						case "RüstscheinWG":
							DbConnection.Current.InsertValues(tablename, new Parameter("aBez", LaufendeNummerBez), new Parameter("aBeschreibung", "Rüstschein WG"),
							new Parameter("aWert", "1"), new Parameter("bAlpha", false), new Parameter("maxlen", 0), new Parameter("eTyp", 0), new Parameter("eKategorie", 0), new Parameter("nummernindex", 21), new Parameter("bAllowAlpha", false));
							num = "1";
							break;
					}
				}

				string field = Field.ColumnName;
				string table = Table.TableName;
				string Cond1, sql3, sql4;
				if (Cond != null)
				{
					string Vzz;
					// For the paired sale types the condition covers both type values, so invoices
					// and credit notes are searched as one sequence.
					if (Val == (int)Enums.BelegartenHB.RechnungVerkauf || Val == (int)Enums.BelegartenHB.GutschriftVerkauf)
					{
						// beide Geschftsarten zusammenzählen
						Vzz = string.Format("{0} IN({1},{2})", Cond.ColumnName, (int)Enums.BelegartenHB.RechnungVerkauf, (int)Enums.BelegartenHB.GutschriftVerkauf);
					}
					else if (Val == (int)Enums.BelegartenFB.RechnungVerkauf || Val == (int)Enums.BelegartenFB.GutschriftVerkauf)
					{
						// beide Geschftsarten zusammenzählen
						Vzz = string.Format("{0} IN({1},{2})", Cond.ColumnName, (int)Enums.BelegartenFB.RechnungVerkauf, (int)Enums.BelegartenFB.GutschriftVerkauf);
					}
					else
					{
						Vzz = Cond.ColumnName + "=" + DbTools.ValueToDBValue(Val);
					}
					sql4 = "AND (t1." + Vzz + ")";
					Cond1 = "AND (t1." + Vzz + " AND t2." + Vzz + ")";
				}
				else
				{
					Cond1 = "";
					sql4 = "";
				}
				var q = new MC.SelectQuery().Select(Field).From(Table);
				// Checks whether the start value is taken; with a paired type, a use by either
				// type counts.
				if (Cond == null)
				{
					q.Where(Field == num);
				}
				else if (String.IsNullOrEmpty(WertFürNummer))
				{
					q.Where(Field == num & Cond == Val);
				}
				else
				{
					q.Where(Field == num & (Cond == Val | Cond == WertFürNummer));
				}

				// The pool query returns the lowest Belegnummer with BelegTyp equal to Val and a
				// dateAusgang in the same year as Datum.
				string sqlYearWhere = " AND YEAR(dateAusgang)=" + Datum.Datum.Year;
				string sqlNrPool = "SELECT Belegnummer FROM belegnummern_pool WHERE BelegTyp=" + Val + sqlYearWhere + " ORDER BY Belegnummer ASC LIMIT 1";
				// Find the MIN missing number
				sql3 = "SELECT MIN(t1." + field + ") FROM " + table + " AS t1 LEFT JOIN " +
							table + " AS t2 ON t2." + field + "=t1." + field + "+1 "
							+ Cond1 + " WHERE t1." + field + ">=? "
							+ sql4 + " AND  t2." + field + " IS NULL";

				// Fragen mode applies only to the RechnungEingang and Rechnung types of both
				// enums; other types fall through to the plain counter at the end.
				if (nvm == Nummervergabe.Fragen)
				{
					if (Val == (int)Enums.BelegartenHB.RechnungEingang ||
					Val == (int)Enums.BelegartenFB.RechnungEingang ||
					Val == (int)Enums.BelegartenHB.Rechnung ||
					Val == (int)Enums.BelegartenFB.Rechnung
					)
					{
						string oldestNum = dah.gettext(sqlNrPool);
						// max is the counter's next number: the start value if unused, otherwise
						// the gap found by sql3.
						var max = dah.gettext(q.QueryString) == null ? num : Increment(dah.gettext(sql3, new Parameter("aWert", num)));

						if (String.IsNullOrEmpty(oldestNum))
						{
							oldestNum = max;
						}
						// With no pooled number, or one equal to max, no dialog is shown.
						if (oldestNum == max)
						{
							tra.Commit();
							return oldestNum;
						}
						string msg = Sprachtools.Translate("Es wurde eine ältere freie Nummer {0} als neue Belegnummer gefunden.\n Möchten Sie die aktuelle Laufende Nummer {1} verwenden?", oldestNum, max);
						var msgReturn = new Daten.MessageResult<bool>(Daten.MessageOption.No, false);
						// Yes keeps the counter number and No takes the pooled one. If the user
						// also asks not to be asked again, NummernvergabeartID is switched to
						// LaufendeNummer or FreieNummer, so later calls that pass it back skip the
						// dialog.
						msgReturn = Daten.VerweisManager.Instanz.ShowNichtMehrAnzeigenDialog(msg, Globalization.Sprachtools.Translate("Nummernvergabe"), Globalization.Sprachtools.Translate("Nicht mehr fragen"), Daten.MessageOptions.YesNo, false, false);
						if (msgReturn.Option == Daten.MessageOption.Yes)
						{
							ret = max;
							// Wenn die Meldung nicht mehr angezeigt wird, fest auf LfdNr setzen
							if (msgReturn.Value)
							{
								NummernvergabeartID = Nummervergabe.LaufendeNummer.ID;
							}
						}
						else
						{
							ret = oldestNum;
							// Wenn die Meldung nicht mehr angezeigt wird, fest auf FreieNr setzen
							if (msgReturn.Value)
							{
								NummernvergabeartID = Nummervergabe.FreieNummer.ID;
							}
						}
						tra.Commit();
						return ret;
					}
				}

				if (nvm == Nummervergabe.FreieNummer)
				{
					if (Val == (int)Enums.BelegartenHB.RechnungEingang ||
					Val == (int)Enums.BelegartenFB.RechnungEingang ||
					Val == (int)Enums.BelegartenHB.Rechnung ||
					Val == (int)Enums.BelegartenFB.Rechnung
					)
					{
						// FreieNummer prefers the oldest pooled number and falls back to the
						// counter only when the pool has none for this type and year.
						ret = dah.gettext(sqlNrPool);
						if (!string.IsNullOrEmpty(ret))
						{
							tra.Commit();
							return ret;
						}
						ret = dah.gettext(q.QueryString) == null ? num : Increment(dah.gettext(sql3, new Parameter("aWert", num)));
						tra.Commit();
						return ret;
					}
				}

				// Every other mode or type gets the counter number.
				ret = dah.gettext(q.QueryString) == null ? num : Increment(dah.gettext(sql3, new Parameter("aWert", num)));
				tra.Commit();
				return ret;
			}
			catch (Exception)
			{
				// Any failure rolls back the transaction, and the exception is rethrown with its
				// stack intact.
				if (tra != null)
					tra.Rollback();

				throw;
			}


		}

		/// <summary>
		/// Erhöht die Ziffernfolge am Ende des Strings um eins.
		/// Wird die Zahl überschritten, läuft die Funktion "über", es wird vor den Ziffern eine neue Ziffer eingefügt.
		/// So ist nach der Zahl ...98 die Zahl ...99, danach aber ...100
		/// </summary>
		public static string Increment(string Num)
		{
			// Adds one to the trailing run of digits with carry, leaving any prefix as is: "A98"
			// gives "A99" and "A99" gives "A100". A string with no trailing digits gets "1"
			// appended, e.g. "AB" gives "AB1", and an empty string gives "1".
			StringBuilder sNum = new StringBuilder(Num);
			bool Tie = true;
			int pos = sNum.Length - 1;
			for (; (pos >= 0) && Char.IsDigit(sNum[pos]); --pos)
			{
				if (Tie)
				{
					// Incrementing '9' gives ':', which is above '9', so it becomes '0' and the
					// carry moves left; once the carry stops, the loop only walks past the
					// remaining digits.
					char c = ++sNum[pos];
					if (c > '9')
					{
						sNum[pos] = '0';
						Tie = true;
					}
					else
						Tie = false;
				}
			}
			// pos now points at the first non-digit, or at -1, so the carry digit is inserted
			// right after it.
			if (Tie)
				sNum.Insert(++pos, "1");
			return sNum.ToString();
		}

		/// <summary>
		/// Aktualisiert den Zähler eine bestimmten Nummernkreis wenn die als letztes vergebene Nummer gelöscht wurde.
		/// </summary>
		/// <param name="Nummernbez">Die Bezeichnung des Nummernkreises</param>
		/// <param name="Nummer">Die gelöschte Nummer</param>
		public static void LöscheNummer(string Nummernbez, long Nummer)
		{
			// Moves the counter back only when the deleted number is the last one issued, that is,
			// when the stored value equals Nummer plus one. Counter 43 with deleted 42 gives 42;
			// deleting 40 leaves 43.
			using (DatabaseLibrary.Transaction transaction = DatabaseLibrary.Transaction.Wrap(DatabaseLibrary.DbConnection.Current))
			{
				try
				{
					long Hochzähler;
					using (DatabaseLibrary.IDataReaderEx reader = DatabaseLibrary.DbConnection.Current.getResultReaderEx("SELECT aWert,bAlpha FROM laufendenummern WHERE aBez=" + DbTools.ValueToDBValue(Nummernbez)))
					{
						if (reader.Read())
						{
							// Alphanumeric ranges, missing rows and values that are not plain
							// digits (NumberStyles.None rejects signs, spaces and separators) are
							// left unchanged.
							if (reader.GetBoolean("bAlpha"))
								return;
							double d;
							if (!Double.TryParse(reader.GetString("aWert"),
								System.Globalization.NumberStyles.None, null,
								out d))
								return;
							Hochzähler = Convert.ToInt64(d);
						}
						else
							return;
					}
					if (Hochzähler == Nummer + 1)
					{
						Hochzähler--;
						Laufnummer.SetNummer(Hochzähler.ToString(), Nummernbez);
					}
				}
				catch
				{
					// Errors roll the transaction back and are rethrown.
					transaction.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// setzt die übergebene aktuell zu vergebende Zahl in der Tabelle Laufendenummern der Datenbank
		/// </summary>
		public static void SetNummer(string Nummer, string LaufendeNummerBez)
		{
			// The value is cut to its first 100 characters; both it and aBez are passed as
			// parameters.
			DatabaseLibrary.DbConnection.Current.nonquery("UPDATE laufendenummern SET aWert=? WHERE aBez=?", new Parameter("aWert", Nummer.Length > 100 ? Nummer.Substring(0, 100) : Nummer), new Parameter("aBez", LaufendeNummerBez));
		}
		#endregion
	}
}
