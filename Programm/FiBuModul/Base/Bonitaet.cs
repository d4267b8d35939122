using System;
using System.Collections.Generic;
using System.Data;
using WindowsControlLibrary.Benutzerverwaltung;

using DatabaseLibrary;
using DatabaseLibrary.JSON;

using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace FiBuModul.Base {
	/// <summary>
	/// stellt einen Satz aus der Tabelle Bonitaet dar
	/// </summary>
	public class Bonitaet {
		private User user;
		private DbConnection dbConn;

		/// <summary>
		/// BonitaetsID des Eintrags
		/// </summary>
		private int boniID;
		/// <summary>
		/// Datum der Anfrage
		/// </summary>
		public ZephirDate AnfrageDate;
		/// <summary>
		/// Geschäftspartnertyp (-> Liefer- oder Kunde)
		/// </summary>
		public GeschäftspartnerTyp geschäftspartnerTyp;
		/// <summary>
		/// Eigenkapital
		/// </summary>
		public decimal Kapital;
		/// <summary>
		/// Kreditauskunftwert
		/// </summary>
		public decimal KreditAuskunft;
		/// <summary>
		/// Kreditlimit
		/// </summary>
		public decimal Kreditlimit;
		/// <summary>
		/// LiefererID, bzw KundenID
		/// </summary>
		public int kontoNr;
		/// <summary>
		/// Bonitätsindex in Zahlen
		/// </summary>
		public string BoniIndex;
		/// <summary>
		/// Freitext Boniinformationen
		/// </summary>
		public string BoniInfo;
		/// <summary>
		/// Handelsregisternummer
		/// </summary>
		public string HandelsRegNr;
		/// <summary>
		/// Anzahl gescahffter Geschäfte
		/// </summary>
		public string Liefererf;
		/// <summary>
		/// Mitarbeiterzahlid
		/// </summary>
		public string Mitarbeiterzahl;
		/// <summary>
		/// Umsatzjahr
		/// </summary>
		public string UmsatzJahr;
		/// <summary>
		/// Zahlungsart -> der Kunde bezahlt bar, auf Rechnung ...
		/// </summary>
		public string Zahlungserf;

		/// <summary>
		/// ID für Liefererfahrungen
		/// </summary>
		private int liefererfahrungID;
		/// <summary>
		/// ID für Mitarbeiterzahl
		/// </summary>
		private int mitarbID;
		/// <summary>
		/// ID für Zahlungsverhalten
		/// </summary>
		private int zErfID;

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="GeschäftspartnerTyp">der Geschäftspartner kann ein Liefererant oder ein Kunde sein</param>
		public Bonitaet(GeschäftspartnerTyp GeschäftspartnerTyp) {
			user = User.Current;
			dbConn = user.Datenbankverbindung;

			geschäftspartnerTyp = GeschäftspartnerTyp;

			// Insert fills defaults and Save then writes a new row, so every object built this way
			// already has a BoniID.
			Insert();
			Save();
		}

		/// <summary>
		/// Kontruktor -> läd die Bonität
		/// </summary>
		/// <param name="BID">BonitätsID</param>
		public Bonitaet(int BID) {
			user = User.Current;
			dbConn = user.Datenbankverbindung;

			boniID = BID;

			// ID 0 gives an unsaved record with defaults; the row is only created by a later Save.
			if (boniID == 0) {
				Insert();
			} else {
				using (IDataReaderEx rdr = dbConn.getResultReaderEx("SELECT * FROM bonitaet WHERE BoniID=" + boniID)) {
					// A missing ID is an error rather than falling back to defaults.
					if (!rdr.Read())
						throw new ApplicationException(Sprachtools.Translate("Die Bonität konnte nicht gefunden werden."));

					Kapital = rdr.GetDecimal("fpKapital");
					BoniInfo = rdr.GetString("aBoniInfo");
					BoniIndex = rdr.GetString("aBoniIndex");
					UmsatzJahr = rdr.GetString("aUmsatzJahr");
					// Only text before the first comma is kept, e.g. "2019,5" becomes "2019"; a
					// comma at position 0 is left as is because IndexOf must be above 0.
					if (UmsatzJahr.IndexOf(",") > 0)
						UmsatzJahr = UmsatzJahr.Substring(0, UmsatzJahr.IndexOf(","));
					Kreditlimit = rdr.GetDecimal("fpKreditlimit");
					HandelsRegNr = rdr.GetString("aHandelsRegNr");
					KreditAuskunft = rdr.GetDecimal("fpKreditAuskunft");
					AnfrageDate = rdr.GetZephirDate("dateAnfragedatum");

					// The ID field is assigned inside the lookup call, so it stays 0 when the
					// column is NULL and the label falls back to "keine Angaben".
					Mitarbeiterzahl = (rdr.IsDBNull("MitarbID"))
													 ? Sprachtools.Translate("keine Angaben")
													 : BonitätMitarbeiterzahl.GetBezeichnung(this.mitarbID = rdr.GetInt32("MitarbID"));

					Zahlungserf = (rdr.IsDBNull("ZErfID"))
													 ? Sprachtools.Translate("keine Angaben")
													 : BonitätZahlungserfahrung.GetBezeichnung(this.zErfID = rdr.GetInt32("ZErfID"));

					Liefererf = (rdr.IsDBNull("LiefererfahrungID"))
													 ? Sprachtools.Translate("keine Angaben")
													 : BonitätLiefererfahrung.GetBezeichnung(this.liefererfahrungID = rdr.GetInt32("LiefererfahrungID"));
				}

			}
		}

		/// <summary>
		/// die ID der Bonität
		/// </summary>
		public int BonitaetID {
			get { return boniID; }
			set { boniID = value; }
		}

		/// <summary>
		/// ID der Liererfahrung
		/// </summary>
		public int LiefererfahrungID {
			get { return liefererfahrungID; }
		}
		/// <summary>
		/// ID der Mitarbeiterzahl
		/// </summary>
		public int MitarbeiterzahlID {
			get { return mitarbID; }
		}
		/// <summary>
		/// ID der Zahlungsverhaltens
		/// </summary>
		public int ZahlungsErfahrungsID {
			get { return zErfID; }
		}
		/// <summary>
		/// löscht die Bonität
		/// </summary>
		public void Delete() {
			// The row is deleted only by BoniID; a record whose boniID is still 0 (never saved)
			// matches no row.
			dbConn.nonquery("DELETE FROM bonitaet WHERE BoniID=" + boniID);
		}
		/// <summary>
		/// neue Bonität einfügen
		/// </summary>
		private void Insert() {
			// The default credit limit is copied from the record linked to customer 1 for
			// customers and customer 2 for suppliers; both queries join the kunden table. Any
			// other partner type leaves Kreditlimit unchanged.
			if (geschäftspartnerTyp == GeschäftspartnerTyp.Kunde)
				Kreditlimit = Convert.ToDecimal(dbConn.gettext("SELECT b.fpKreditlimit FROM bonitaet b JOIN kunden k ON k.BoniID=b.BoniID where k.KundenID=1"));
			else if (geschäftspartnerTyp == GeschäftspartnerTyp.Lieferant)
				Kreditlimit = Convert.ToDecimal(dbConn.gettext("SELECT b.fpKreditlimit FROM bonitaet b JOIN kunden k ON k.BoniID=b.BoniID where k.KundenID=2"));

			BoniInfo = "";
			BoniIndex = "";
			UmsatzJahr = "";
			HandelsRegNr = "";
			Liefererf = Sprachtools.Translate("keine Angaben");
			Zahlungserf = Sprachtools.Translate("keine Angaben");
			Mitarbeiterzahl = Sprachtools.Translate("keine Angaben");
			KreditAuskunft = 0;
			Kapital = 0;
		}
		/// <summary>
		/// Änderung mit neuen Werten in der DB speichern
		/// </summary>
		public void Save() {
			ParameterArray parameterArray = new ParameterArray {
				new Parameter("fpKreditAuskunft", KreditAuskunft),
				new Parameter("dateAnfragedatum", AnfrageDate),
				new Parameter("aHandelsRegNr", HandelsRegNr),
				new Parameter("fpKreditLimit", Kreditlimit),
				new Parameter("aUmsatzJahr", UmsatzJahr),
				new Parameter("aBoniIndex", BoniIndex),
				new Parameter("aBoniInfo", BoniInfo),
				new Parameter("fpKapital", Kapital),
				new Parameter("ZErfID", BonitätZahlungserfahrung.GetID(Zahlungserf)),
				new Parameter("MitarbID", BonitätMitarbeiterzahl.GetID(Mitarbeiterzahl)),
				new Parameter("LiefererfahrungID",BonitätLiefererfahrung.GetID(Liefererf))
			};
			// boniID 0 means no row exists yet, so the first Save inserts and stores the new key;
			// later calls update that row.
			if (boniID == 0)
				boniID = dbConn.InsertValues_ID("Bonitaet", parameterArray);
			else
				dbConn.UpdateValues("Bonitaet", "BoniID=" + boniID, parameterArray);
		}
	}

	#region Hilfsklassen

	/// <summary>
	/// um die Konvertierung vom Integer-Key zu einem String zu erledigen
	/// </summary>
	public abstract class IntStringListe {
		/// <summary>
		/// gibt einen Bezeichnung zu einen Key wieder
		/// </summary>
		/// <param name="ID">der Primärschlüssel aus der DB</param>
		/// <returns>die Bedeutung des Primärschlüssels, bzw. leer</returns>
		public static string GetBezeichnung(int? ID) {
			return "";
		}
		/// <summary>
		/// gibt einen Bezeichnung zu einen Key wieder
		/// </summary>
		/// <param name="Table">die Tabelle in der die Daten gehalten werden</param>
		/// <param name="IDrow">der Name des Primärschlüssels</param>
		/// <param name="Bezeichnungrow">der Name des bedeutungstragenden Feldes</param>
		/// <param name="ID">der Primärschlüssel aus Table</param>
		/// <param name="Int2string">die Liste der einzelnen Werte</param>
		/// <param name="String2int">die umgekehrte Liste der einzelnen Werte</param>
		/// <returns>die Bedeutung des Primärschlüssels, bzw. leer</returns>
		protected static string getBezeichung(string Table, string IDrow, string Bezeichnungrow, int? ID, ref SortedList<int, string> Int2string, ref SortedList<string, int> String2int) {
			// A null ID becomes -1, which is looked up like any other key.
			int iID = ID != null ? (int)ID : -1;

			// Both caches are filled together on first use of either lookup, from the whole table.
			if (Int2string == null)
				Init(Table, IDrow, Bezeichnungrow, ref Int2string, ref String2int);

			if (Int2string.ContainsKey(iID))
				return Int2string[iID];

			// A key missing from the cache is read once more from the table, picking up rows added
			// after the cache was filled.
			using (IDataReaderEx rdr = DbConnection.Current.getResultReaderEx("SELECT " + IDrow + "," + Bezeichnungrow + " FROM " + Table + " WHERE " + IDrow + "=" + iID)) {
				if (rdr.Read()) {
					string search = rdr.GetString(Bezeichnungrow);
					// The stored text is reduced to the current user's language, so cached labels
					// depend on the language active when they were first read.
					search = new ZJson(User.Current.IsoCode, search).ToString();
					Int2string.Add(rdr.GetInt32(IDrow), search);
					// Two IDs with the same translated label keep only the first ID in the reverse
					// map.
					if (!String2int.ContainsKey(search))
						String2int.Add(search, rdr.GetInt32(IDrow));

					return search;
				}
			}

			return "";
		}

		/// <summary>
		/// den Key erhalten
		/// </summary>
		/// <param name="Bezeichnung">der Bedeutung des Primärschlüssels</param>
		/// <returns>der Integer-Key</returns>
		public static int? GetID(string Bezeichnung) {
			return 0;
		}

		/// <summary>
		/// den Key erhalten
		/// </summary>
		/// <param name="Table">die Tabelle in der die Daten gehalten werden</param>
		/// <param name="IDrow">der Name des Primärschlüssels</param>
		/// <param name="Bezeichnungrow">der Name des bedeutungstragenden Feldes</param>
		/// <param name="Bezeichnung">der Bedeutung des Primärschlüssels aus Table</param>
		/// <param name="Int2string">die Liste der einzelnen Werte</param>
		/// <param name="String2int">die umgekehrte Liste der einzelnen Werte</param>
		/// <returns>der Integer-Key</returns>
		protected static int? getID(string Table, string IDrow, string Bezeichnungrow, string Bezeichnung, ref SortedList<int, string> Int2string, ref SortedList<string, int> String2int) {
			// The reverse lookup initialises the same pair of caches as the forward lookup.
			if (String2int == null)
				Init(Table, IDrow, Bezeichnungrow, ref Int2string, ref String2int);

			if (String2int.ContainsKey(Bezeichnung))
				return String2int[Bezeichnung];

			// The "keine Angaben" placeholder is not a table row and yields null.
			if (Bezeichnung.Trim() == Sprachtools.Translate("keine Angaben").Trim())
				return null;

			// Tries the user's language entry, then the language-neutral entry, then an exact text
			// match; LIMIT 1 returns just one of the hits.
			using (IDataReaderEx rdr = DbConnection.Current.getResultReaderEx(
				"SELECT * FROM (\n" +
				"SELECT " + IDrow + "," + Bezeichnungrow + " FROM " + Table + " WHERE " + Bezeichnungrow + " LIKE " + DbTools.ValueToDBValue(ZJson.SubSearchString(User.Current.IsoCode, Bezeichnung)) + "\n" +
				"UNION SELECT " + IDrow + "," + Bezeichnungrow + " FROM " + Table + " WHERE " + Bezeichnungrow + " LIKE " + DbTools.ValueToDBValue(ZJson.SubSearchString(null, Bezeichnung)) + "\n" +
				"UNION SELECT " + IDrow + "," + Bezeichnungrow + " FROM " + Table + " WHERE " + Bezeichnungrow + "=" + DbTools.ValueToDBValue(Bezeichnung) + "\n" +
				") a LIMIT 1"
				)) {
				if (rdr.Read()) {
					// A row found here is cached under its raw column text, not the translated
					// label used by Init.
					if (!Int2string.ContainsKey(rdr.GetInt32(IDrow))) {
						Int2string.Add(rdr.GetInt32(IDrow), rdr.GetString(Bezeichnungrow));
						String2int.Add(rdr.GetString(Bezeichnungrow), rdr.GetInt32(IDrow));
					}
					
					return rdr.GetInt32(IDrow);
				}
			}

			return null;
		}

		/// <summary>
		/// Listen initialisieren
		/// </summary>
		/// <param name="Table">die Tabelle in der die Daten gehalten werden</param>
		/// <param name="IDrow">der Name des Primärschlüssels</param>
		/// <param name="Bezeichnungrow">der Name des bedeutungstragenden Feldes</param>
		/// <param name="Int2string">die Liste der einzelnen Werte</param>
		/// <param name="String2int">die umgekehrte Liste der einzelnen Werte</param>
		private static void Init(string Table, string IDrow, string Bezeichnungrow, ref SortedList<int, string> Int2string, ref SortedList<string, int> String2int) {
			Int2string = new SortedList<int, string>();
			String2int = new SortedList<string, int>();

			using (IDataReaderEx rdr = DbConnection.Current.getResultReaderEx("SELECT " + IDrow + "," + Bezeichnungrow + " FROM " + Table)) {
				while (rdr.Read()) {
					string search = rdr.GetString(Bezeichnungrow);
					// Labels are cached in the user's language so they match the texts shown and
					// passed back to GetID.
					search = new ZJson(User.Current.IsoCode, search).ToString();
					Int2string.Add(rdr.GetInt32(IDrow), search);
					if (!String2int.ContainsKey(search))
						String2int.Add(search, rdr.GetInt32(IDrow));
				}
			}
		}
	}

	/// <summary>
	/// Tabelle Zahlungserfahrung
	/// </summary>
	public class BonitätZahlungserfahrung : IntStringListe {
		/// <summary>
		/// Konstruktor
		/// </summary>
		public BonitätZahlungserfahrung() { }

		/// <summary>
		/// Each subclass keeps its own static caches, passed by ref so the base class can create
		/// them on first use.
		/// </summary>
		private static SortedList<int, string> int2string;
		private static SortedList<string, int> string2int;

		/// <summary>
		/// Listenelement über dessen ID aufrufen
		/// </summary>
		/// <param name="ID">eine ID</param>
		/// <returns>ein Bezeichnung</returns>
		public static new string GetBezeichnung(int? ID) {
			return getBezeichung(
				"zahlungserfahrung",
				"ZahlungserfahrungID",
				"aBez",
				ID,
				ref int2string,
				ref string2int);
		}

		/// <summary>
		/// Element über dessen Bezeichnung aufrufen
		/// </summary>
		/// <param name="Bezeichnung">ein Bezeichnung</param>
		/// <returns>eine ID</returns>
		public static new int? GetID(string Bezeichnung) {
			return getID(
				"zahlungserfahrung",
				"ZahlungserfahrungID",
				"aBez",
				Bezeichnung,
				ref int2string,
				ref string2int);
		}
	}

	/// <summary>
	/// Tablle Bonitätliefererfahrung
	/// </summary>
	public class BonitätLiefererfahrung : IntStringListe {
		/// <summary>
		/// Konstruktor
		/// </summary>
		public BonitätLiefererfahrung() {	}

		private static SortedList<int, string> int2string;
		private static SortedList<string, int> string2int;

		/// <summary>
		/// Listenelement über dessen ID aufrufen
		/// </summary>
		/// <param name="ID">eine ID</param>
		/// <returns>ein Bezeichnung</returns>
		public static new string GetBezeichnung(int? ID) {
			return getBezeichung(
				"liefererfahrung",
				"LiefererfahrungID",
				"aBez",
				ID,
				ref int2string,
				ref string2int);
		}

		/// <summary>
		/// Element über dessen Bezeichnung aufrufen
		/// </summary>
		/// <param name="Bezeichnung">ein Bezeichnung</param>
		/// <returns>eine ID</returns>
		public static new int? GetID(string Bezeichnung) {
			return getID(
				"liefererfahrung",
				"LiefererfahrungID",
				"aBez",
				Bezeichnung,
				ref int2string,
				ref string2int);
		}
	}

	/// <summary>
	/// Tabelle Mitarbeiterzahl
	/// </summary>
	public class BonitätMitarbeiterzahl : IntStringListe {
		/// <summary>
		/// Konstruktor
		/// </summary>
		public BonitätMitarbeiterzahl() { }

		private static SortedList<int, string> int2string;
		private static SortedList<string, int> string2int;

		/// <summary>
		/// Listenelement über dessen ID aufrufen
		/// </summary>
		/// <param name="ID">eine ID</param>
		/// <returns>ein Bezeichnung</returns>
		public static new string GetBezeichnung(int? ID) {
			return getBezeichung(
				"mitarbeiterzahl",
				"MitarbeiterzahlID",
				"aAnzahl",
				ID,
				ref int2string,
				ref string2int);
		}

		/// <summary>
		/// Element über dessen Bezeichnung aufrufen
		/// </summary>
		/// <param name="Bezeichnung">ein Bezeichnung</param>
		/// <returns>eine ID</returns>
		public static new int? GetID(string Bezeichnung) {
			return getID(
				"mitarbeiterzahl",
				"MitarbeiterzahlID",
				"aAnzahl",
				Bezeichnung,
				ref int2string,
				ref string2int);
		}
	}
	#endregion Hilfsklasse
}
