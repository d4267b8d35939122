/*
 * Represents one cash-book entry (Kassenbeleg) stored as a row of the kassenbeleg table and tied
 * to a cash sheet (Kassenblatt) by KassenblattID. Instances are created in four ways: as a copy of
 * another entry, as a new entry whose row is inserted at once, by loading an existing row by ID,
 * or as an unsaved entry that gets its row later through Insert. Save writes the fields back by
 * ID. Bestand_ausrechnen derives running balances from the sheet's opening balance and the stored
 * balances of earlier rows. The NummernAktualisieren methods keep each sheet's Nummer values
 * contiguous after a delete or a move, and the tax-key helpers derive key IDs from account kinds
 * and functions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary;
using FiBuModul;
using FiBuModul.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using FiBuModul.Steuerschlüssel;
using FiBuModul.FiBuEinrichtung;
using WindowsControlLibrary.Benutzerverwaltung;
using FiBuModul.Sachkonto;
using FiBuModul.Kostenstelle;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;
using Daten.Basis.Dms;
using Daten.Basis.Dms.ecoDMS;
using WindowsControlLibrary.Interfaces;


namespace ReWeModul.Kassenbuch
{
	/// <summary>
	/// Diese Klasse repräsentiert das Datenbankobjekt eines Kassenbelegs
	/// </summary>
	public class Kassenbeleg : IDatensatz
	{
		#region Felder

		/// <summary>
		/// Taken from the user's Datenbankverbindung in every constructor path; all SQL in this
		/// class goes through it.
		/// </summary>
		private DbConnection dbConn;

		private User user;

		private int kassenbelegID;
		/// <summary>
		/// Position of the entry within its sheet; the Nummer property parses its text as an int,
		/// and Bestand_ausrechnen treats 1 as the first row.
		/// </summary>
		private LaufendeNummer nummer;

		private int kassenblattID;

		private int kontoID;

		/// <summary>
		/// Tax key ID; clearing the Steuerschlüssel property sets it to the null key's ID, not to
		/// 0.
		/// </summary>
		private int stSchl;

		/// <summary>
		/// Only reported by TempID while kassenbelegID is still 0, that is, before Insert has run.
		/// </summary>
		private int tempID;

		private string buchungsText;

		private string belegNr1;

		private string belegNr2;

		private ZephirDate belegDatum;

		/// <summary>
		/// May stay null: the inserting constructor sets it only when the sheet has a Sachkonto
		/// whose Funktion is not Geldkonto.
		/// </summary>
		private ZephirDate leistungsdatum;

		private Decimal einnahme;

		private Decimal ausgabe;

		private Decimal steuersatz;

		private Decimal steuer;

		private string gegenkontoNr;

		/// <summary>
		/// Needed together with kontoID for the Konto getter to build the account lazily.
		/// </summary>
		private KontoArt kontoArt;

		private int datev;

		private bool datevAusgelagert;

		private int kst;

		private int ktr;

		private Steuerschlüssel steuerschlüssel;
		private Kostenstelle kostenstelle;
		private Kostenstelle kostenträger;

		private IKontoInterface konto;

		private int bearbeiterID;

		private bool verbucht;

		/// <summary>
		/// Filled only by Bestand_ausrechnen from the sheet's fpAnfangsbestand.
		/// </summary>
		private Decimal anfangsbestand;

		/// <summary>
		/// Running balance after this entry, stored as fpBestand.
		/// </summary>
		private Decimal bestand;

		/// <summary>
		/// Set by Delete so that a second Delete call throws.
		/// </summary>
		private bool deleted;

		/// <summary>
		/// Written only by SteuerschlüsselPrüfenKomplett, and never persisted by Save or Insert.
		/// </summary>
		public SchlüsselArt tmpSteuerschlüsselArt;
		public Int32 tmpSteuerschlüssel;
		/// <summary>
		/// Discard deletes the row while this is true; Save sets it and modified back to false.
		/// </summary>
		private bool isNew;
		private bool modified;
		#endregion Felder

		#region Konstruktoren

		/// <summary>
		/// Kopieren
		/// </summary>
		/// <param name="Ursprungskassenbeleg"></param>
		public Kassenbeleg(Kassenbeleg Ursprungskassenbeleg)
		{
			// Copies the fields one by one. The cached konto, kostenstelle, kostenträger and
			// steuerschlüssel objects are not copied, so the getters reload them from the copied
			// IDs; isNew, modified, deleted and tempID keep their defaults.
			KassenbelegKopieren(Ursprungskassenbeleg);
		}

		/// <summary>
		/// Anlegen
		/// </summary>
		/// <param name="User"></param>
		/// <param name="Kassenblatt"></param>
		public Kassenbeleg(User User, Kassenblatt Kassenblatt)
		{
			this.user = User;
			isNew = true;
			// The connection comes from the user, so the user must not be null.
			dbConn = user.Datenbankverbindung;
			bearbeiterID = user.UserID;
			kassenblattID = Kassenblatt.ID;
			// The document date is taken from dbConn.GetDate(), the database server's date, and
			// not from the local clock.
			belegDatum = new ZephirDate(dbConn.GetDate());

			// Bei Sachkonto: Leistungsdatum initialisieren
			if (Kassenblatt.Sachkonto != null && Kassenblatt.Sachkonto.Funktion != KontoFunktion.Geldkonto)
				leistungsdatum = new ZephirDate(dbConn.GetDate());

			// Nummer erstellen
			nummer = new WindowsControlLibrary.LaufendeNummern.LaufendeNummer(dbConn, false, "Kassenbeleg", "Nummer", " KassenblattID=" + kassenblattID, false);

			// Kassenbeleg speichern
			kassenbelegID = dbConn.InsertValues_ID("kassenbeleg",
				new Parameter("KassenblattID", kassenblattID),
				new Parameter("BearbeiterID", bearbeiterID),
				new Parameter("dateBelegDatum", this.DateBelegDatum),
				new Parameter("dateLeistungsDatum", this.DateLeistungsDatum),
				new Parameter("Nummer", nummer));
		}

		/// <summary>
		/// Aus Datenbank laden
		/// </summary>
		/// <param name="User"></param>
		/// <param name="KassenbelegID"></param>
		public Kassenbeleg(User User, Int32 KassenbelegID)
		{
			this.user = User;
			dbConn = user.Datenbankverbindung;
			this.kassenbelegID = KassenbelegID;
			// isNew stays false here; Load throws ZephirRecordNotFoundException when no row has
			// this ID.
			Load();
		}

		/// <summary>
		/// Writes nothing to the database: the ID stays 0 until Insert, and the number is supplied
		/// by the caller.
		/// </summary>
		public Kassenbeleg(Kassenblatt Kassenblatt, Int32 Tempid, LaufendeNummer Nummer)
		{
			user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
			isNew = true;
			dbConn = user.Datenbankverbindung;
			bearbeiterID = user.UserID;
			kassenblattID = Kassenblatt.ID;
			DateBelegDatum = new ZephirDate(dbConn.GetDate());
			DateLeistungsDatum = new ZephirDate(dbConn.GetDate());
			this.nummer = Nummer;
			this.tempID = Tempid;
		}

		#endregion Konstruktoren

		#region Eigenschaften

		public User Bearbeiter
		{
			get
			{
				// A new User object is built on every read; the value is not cached.
				if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(bearbeiterID))
					return new User(bearbeiterID, false);
				else
					return null;
			}
		}

		public ZephirDate DateBelegDatum
		{
			get
			{
				return belegDatum;
			}
			set
			{
				belegDatum = value;
			}
		}

		public ZephirDate DateLeistungsDatum
		{
			get
			{
				// A stored date with zero ticks is reported as null, so callers see "no date" in
				// place of DateTime.MinValue.
				if ((leistungsdatum != null) && (leistungsdatum.Datum.Ticks == 0))
					return null;
				return leistungsdatum;
			}
			set
			{
				leistungsdatum = value;
			}
		}


		public EinnahmeAusgabeTyp EinnahmeAusgabeTyp
		{
			get
			{
				// Anything other than a positive Einnahme counts as Ausgabe, including an entry
				// where both amounts are 0.
				if (einnahme > 0)
					return EinnahmeAusgabeTyp.Einnahme;
				else
					return EinnahmeAusgabeTyp.Ausgabe;
			}
		}
		
		public IKontoInterface Konto
		{
			get
			{
				// The account is built only once, when both the ID and kontoArt are known, and is
				// cached after that.
				if (konto == null && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(kontoID) && kontoArt != null)
					konto = KontoFactory.CreateKonto(kontoID, kontoArt);
				return konto;
			}
			set
			{
				// The setter keeps kontoID, gegenkontoNr and kontoArt in step; gegenkontoNr
				// becomes the account type's Bezeichnung, a space and the account number.
				konto = value;
				if (konto != null)
				{
					kontoID = konto.ID;
					gegenkontoNr = konto.KontoArt.Bezeichnung + " " + konto.KontoNr.ToString();
					kontoArt = konto.KontoArt;
				}
				else
				{
					kontoID = 0;
					gegenkontoNr = "";
					kontoArt = null;
				}
			}
		}

		public Kostenstelle Kostenstelle
		{
			get
			{
				// Loaded lazily from kst; the setter stores 0 when it is given null.
				if (kostenstelle == null && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(kst))
					kostenstelle = new Kostenstelle(user, kst);
				return kostenstelle;
			}
			set
			{
				kostenstelle = value;
				kst = kostenstelle == null ? 0 : kostenstelle.ID;
			}
		}

		public Kostenstelle Kostenträger
		{
			get
			{
				if (kostenträger == null && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(ktr))
					kostenträger = new Kostenstelle(user, ktr);
				return kostenträger;
			}
			set
			{
				kostenträger = value;
				ktr = kostenträger == null ? 0 : kostenträger.ID;
			}
		}
		
		public Steuerschlüssel Steuerschlüssel
		{
			get
			{
				if (steuerschlüssel == null && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(stSchl))
					steuerschlüssel = new Steuerschlüssel(user, stSchl);
				return steuerschlüssel;
			}
			set
			{
				steuerschlüssel = value;
				// With a null value stSchl falls back to FiBuParameter.NullSteuerschlüssel.ID, so
				// this setter never stores 0.
				if (steuerschlüssel != null)
					stSchl = steuerschlüssel.ID;
				else
					stSchl = FiBuParameter.NullSteuerschlüssel.ID;
			}
		}

		public bool DatevAusgelagert
		{
			get { return datevAusgelagert; }
			set { datevAusgelagert = value; }
		}

		public bool Deleted
		{
			get { return deleted; }
		}

		public bool IsNew
		{
			get { return isNew; }
			set { isNew = value; }
		}

		public bool Modified
		{
			get { return modified; }
			set { modified = value; }
		}

		public bool Verbucht
		{
			get { return verbucht; }
			set { verbucht = value; }
		}

		public Decimal Bestand
		{
			get { return bestand; }
			set { bestand = value; }
		}

		public Decimal BetragAusgabe
		{
			get { return ausgabe; }
			set { ausgabe = value; }
		}

		public Decimal BetragEinnahme
		{
			get { return einnahme; }
			set { einnahme = value; }
		}

		public Decimal Steuer
		{
			get { return steuer; }
			set { steuer = value; }
		}

		public int DATEV
		{
			get { return datev; }
			set { datev = value; }
		}

		public Int32 ID
		{
			get
			{
				return kassenbelegID;
			}
		}

		public Int32 KassenblattID
		{
			get
			{
				return kassenblattID;
			}
		}

		public Int32 Nummer
		{
			get
			{
				// int.Parse throws FormatException if nummer does not hold integer text; the
				// setter changes only the object, and the database sees the value after Save.
				return int.Parse(nummer.Nummer);
			}
			set
			{
				nummer.Nummer = value.ToString();
			}
		}

		public Int32 StSchl
		{
			get
			{
				return stSchl;
			}
			set
			{
				// Also replaces the cached key. For an invalid ID, Steuerschlüssel is set to null,
				// and that setter stores the null key's ID, so StSchl = 0 ends with StSchl equal
				// to NullSteuerschlüssel.ID.
				stSchl = value;
				if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(stSchl))
					Steuerschlüssel = new Steuerschlüssel(user, stSchl);
				else
					Steuerschlüssel = null;
			}
		}
		
		public Int32 TempID
		{
			get
			{
				// Returns the database ID once one exists, and otherwise the caller-supplied
				// temporary ID.
				if (kassenbelegID != 0)
					return kassenbelegID;
				else
					return tempID;
			}
		}

		public string BelegNr1
		{
			get { return belegNr1; }
			set { belegNr1 = value; }
		}

		public string BelegNr2
		{
			get { return belegNr2; }
			set { belegNr2 = value; }
		}

		public string BuchungsText
		{
			get { return buchungsText; }
			set { buchungsText = value; }
		}
		#endregion



		#region Methoden

		/// <summary>
		/// Computes this entry's balance from the sheet's opening balance. For Nummer 1 only the
		/// in-memory field is set. For a later entry on a sheet with more than one row, this row
		/// and every row after it up to the row count are rewritten in the database. Otherwise the
		/// stored balance of the preceding row is used. Example: an opening balance of 100 with
		/// entry 1 having Einnahme 20 gives a Bestand of 120.
		/// </summary>
		public void Bestand_ausrechnen()
		{
			// Anfangsbestand holen
			Object ob = dbConn.getScalar("SELECT fpAnfangsbestand FROM kassenblatt WHERE KassenblattID=" + kassenblattID.ToString());
			// getScalar yields null when no sheet row matches, and that is turned into an
			// exception.
			if (ob == null)
				throw new ApplicationException(Sprachtools.Translate("Kein Kassenblatt gefunden!"));
			anfangsbestand = Convert.ToDecimal(ob);

			// wieviele Kassenbelege gibt es?
			Int32 maxCount = Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM kassenbeleg WHERE KassenblattID=" + kassenblattID.ToString()));
			if (Nummer == 1)
			{
				// erster Beleg
				bestand = anfangsbestand + einnahme - ausgabe;
			}
			else if (Nummer > 1 && maxCount > 1)
			{
				// alle nachfolgenden Belege (falls z.B. ein Eintrag eingefügt wird)
				for (Int32 i = Nummer; i <= maxCount; i++)
				{
					// The predecessor's balance is read fresh on each pass, so the value written
					// on the previous pass feeds this one. Example: with Nummer 2 and 3 rows, pass
					// 2 uses row 1 and writes row 2, then pass 3 reads that new row-2 value and
					// writes row 3.
					Decimal zeilenBestand = Convert.ToDecimal(dbConn.getScalar("SELECT fpBestand FROM kassenbeleg WHERE KassenblattID=" + kassenblattID.ToString()+" AND Nummer="+(i - 1).ToString()));
					Decimal zeilenEinnahme = einnahme;
					Decimal zeilenAusgabe = ausgabe;
					// Only rows after this entry take their amounts from the database; this
					// entry's own row uses the unsaved in-memory amounts.
					if (i != Nummer)
					{
						using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT fpEinnahmen,fpAusgaben FROM kassenbeleg WHERE KassenblattID=" + kassenblattID.ToString() + " AND Nummer=" + i.ToString()))
						{
							// A missing row at number i means the numbering has a gap, and that is
							// reported as an exception.
							if (dr.Read() == false)
								throw new ApplicationException(Sprachtools.Translate("Kein Kassenblatt gefunden!"));
							// The amounts of the row being processed are read into local values;
							// the object's own einnahme and ausgabe are used for its own row.
							zeilenEinnahme = dr.GetDecimal("fpEinnahmen");
							zeilenAusgabe = dr.GetDecimal("fpAusgaben");
						}
					}
					zeilenBestand = zeilenBestand + zeilenEinnahme - zeilenAusgabe;
					if (i == Nummer)
						bestand = zeilenBestand;
					// The update is addressed by sheet and Nummer and not by ID, so it hits
					// whichever row currently holds that position.
					dbConn.UpdateValues("kassenbeleg", "KassenblattID=" + kassenblattID.ToString() + " AND Nummer=" + i.ToString(), new Parameter("fpBestand", zeilenBestand));
				}
			}
			else
			{
				// nur aktueller Kassenbeleg
				// 1. Vorgängerbestand holen
				using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT fpBestand FROM kassenbeleg WHERE KassenblattID=" + kassenblattID.ToString() + " AND Nummer=" + (Nummer - 1).ToString()))
				{
					// The predecessor row must exist, otherwise an exception is thrown.
					if (dr.Read() == false)
						throw new ApplicationException(Sprachtools.Translate("Kein Kassenblatt gefunden!"));
					bestand = dr.GetDecimal("fpBestand");
				}
				// 2. akktuellen Bestand errechnen
				bestand = bestand + einnahme - ausgabe;
			}
		}

		/// <summary>
		/// Removes the row, then closes the gap so the later entries move down by one; calling it
		/// twice throws.
		/// </summary>
		public void Delete()
		{
			if (Deleted)
				throw new ApplicationException(Sprachtools.Translate("Der Eintrag ist bereits gelöscht."));
			dbConn.nonquery("DELETE FROM kassenbeleg WHERE KassenbelegID=" + ID);
			// Runs after the DELETE and uses the Nummer still held in memory as the starting
			// position.
			NummernAktualisieren();
			deleted = true;
		}

		public List<IEcoDmsDokument> EcodmsDokumenteLaden()
		{
			List<IEcoDmsDokument> Dokumente = new List<IEcoDmsDokument>();

			// When EcoDMS is not configured, an empty list is returned and no query is run.
			if (VerweisManager.Instanz.EcoDMSEingestellt)
			{
				// Matches documents by the Kassenbuchung folder ID and this entry's ID, and only
				// those whose FolgeDmsID is NULL.
				Dokumente = EcoDmsDokument.DokumenteLaden(String.Format("WHERE eTabellenname = {0} AND DatensatzID = {1} AND FolgeDmsID IS NULL", DmsOrdnerEnum.Kassenbuchung.ID, ID));
			}

			return Dokumente;
		}

		/// <summary>
		/// Inserts the full row in one step, as used for entries made with the unsaved constructor.
		/// It sets kassenbelegID but leaves isNew unchanged, and it writes bearbeiterID, whereas
		/// Save writes the current user's ID.
		/// </summary>
		public void Insert()
		{
			kassenbelegID = dbConn.InsertValues_ID("kassenbeleg",
				new Parameter("KassenblattID", kassenblattID),
				new Parameter("BearbeiterID", bearbeiterID),
				new Parameter("dateBelegDatum", belegDatum),
				new Parameter("dateLeistungsDatum", leistungsdatum),
				new Parameter("Nummer", nummer),
				new Parameter("fpEinnahmen", einnahme),
				new Parameter("fpAusgaben", ausgabe),
				new Parameter("aBuchungstext", buchungsText),
				new Parameter("aBelegNr1", belegNr1),
				new Parameter("aBelegNr2", belegNr2),
				new Parameter("GegenkontoID", DbConnection.NullsafeInt(kontoID)),
				new Parameter("aGegenkontoNr", gegenkontoNr),
				new Parameter("eGegenkontoTyp", kontoArt),
				new Parameter("KostenstelleID", Kostenstelle),
				new Parameter("KostentraegerID", Kostenträger),
				new Parameter("SteuerschluesselID", stSchl),
				new Parameter("fpSteuerSatz", steuersatz),
				new Parameter("fpSteuerBetrag", steuer),
				new Parameter("bDatevAusgelagert", datevAusgelagert),
				new Parameter("DatevSteuerschluessel", datev),
				new Parameter("fpBestand", bestand),
				new Parameter("bVerbucht", verbucht));
		}

		private void KassenbelegKopieren(Kassenbeleg Urkassenbeleg)
		{
			this.user = Urkassenbeleg.user;
			dbConn = Urkassenbeleg.user.Datenbankverbindung;
			kassenbelegID = Urkassenbeleg.kassenbelegID;
			nummer = Urkassenbeleg.nummer;
			kassenblattID = Urkassenbeleg.kassenblattID;
			buchungsText = Urkassenbeleg.buchungsText;
			belegDatum = Urkassenbeleg.belegDatum;
			leistungsdatum = Urkassenbeleg.leistungsdatum;
			belegNr1 = Urkassenbeleg.belegNr1;
			belegNr2 = Urkassenbeleg.belegNr2;
			gegenkontoNr = Urkassenbeleg.gegenkontoNr;
			stSchl = Urkassenbeleg.stSchl;
			datev = Urkassenbeleg.datev;
			datevAusgelagert = Urkassenbeleg.datevAusgelagert;
			kst = Urkassenbeleg.kst;
			ktr = Urkassenbeleg.ktr;
			einnahme = Urkassenbeleg.einnahme;
			ausgabe = Urkassenbeleg.ausgabe;
			kontoID = Urkassenbeleg.kontoID;
			kontoArt = Urkassenbeleg.kontoArt;
			steuer = Urkassenbeleg.steuer;
			bearbeiterID = Urkassenbeleg.bearbeiterID;
			verbucht = Urkassenbeleg.verbucht;
			bestand = Urkassenbeleg.bestand;
			steuersatz = Urkassenbeleg.steuersatz;
		}

		/// <summary>
		/// Returns 0 when the entry is not posted or no buchung row references it. With several
		/// distinct IDs the first one returned is used, and the query fixes no order.
		/// </summary>
		public int LadeBuchungID()
		{
			int id = 0;
			if (Verbucht)
			{
				// Buchung-ID holen
				string sql = "SELECT DISTINCT BuchungID \n" +
							 "FROM buchung \n" +
							 string.Format("WHERE KassenbelegID = {0}", this.ID);
				List<int> ids = this.dbConn.getSingleColumn_Int32(sql);
				if (ids != null && ids.Count > 0)
				{
					id = ids[0];
				}
			}
			return id;
		}

		private void Load()
		{
			// The reader is disposed in the finally block, even when the not-found exception is
			// thrown.
			IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM kassenbeleg WHERE KassenbelegID=" + ID);
			try
			{
				// kein Datensatz gefunden -> wurde nicht angelegt -> Exception
				if (dr.Read() == false)
					throw new ZephirRecordNotFoundException(Sprachtools.Translate("Kein Kassenbeleg gefunden!"));

				// The number is rebuilt from the column's text, and the Nummer property later
				// parses that text.
				nummer = new LaufendeNummer(dr["Nummer"].ToString());
				kassenblattID = dr.GetNullsafeInt("KassenblattID");
				buchungsText = dr.GetString("aBuchungstext");
				belegNr1 = dr.GetString("aBelegNr1");
				belegNr2 = dr.GetString("aBelegNr2");
				stSchl = dr.GetNullsafeInt("SteuerschluesselID");
				datev = dr.GetInt32("DatevSteuerschluessel");
				datevAusgelagert = dr.GetBoolean("bDatevAusgelagert");
				belegDatum = dr.GetZephirDate("dateBelegDatum");
				leistungsdatum = dr.GetZephirDate("dateLeistungsDatum");
				kst = dr.GetNullsafeInt("KostenstelleID");
				ktr = dr.GetNullsafeInt("KostentraegerID");
				kontoID = dr.GetNullsafeInt("GegenkontoID");
				gegenkontoNr = dr.GetString("aGegenkontoNr");
				// The account type comes from the stored enum ID; Konto uses it to rebuild the
				// account on demand.
				kontoArt = KontoArt.GetByID(dr.GetInt32("eGegenkontoTyp"));
				bearbeiterID = dr.GetNullsafeInt("BearbeiterID");
				einnahme = dr.GetDecimal("fpEinnahmen");
				ausgabe = dr.GetDecimal("fpAusgaben");
				steuersatz = dr.GetDecimal("fpSteuerSatz");
				steuer = dr.GetDecimal("fpSteuerBetrag");
				verbucht = dr.GetBoolean("bVerbucht");
				bestand = dr.GetDecimal("fpBestand");
				dr.Close();
			}
			finally
			{
				if (dr != null)
					dr.Dispose();
			}
		}

		/// <summary>
		/// Renumbers the rows after a deleted position. Each later row gets the count of rows below
		/// the current number plus one. Example: after deleting 3 from 1..5, row 4 gets
		/// count(&lt;3)=2, plus one, so 3; row 5 gets count(&lt;4)=3, plus one, so 4.
		/// </summary>
		private void NummernAktualisieren()
		{
			// sonst Nummern aktualisieren
			int currentNumber = Nummer;
			// The ID list is fetched before any update, so renumbering does not change what the
			// loop visits.
			foreach (string kassenbelegID in dbConn.getSingleColumn("SELECT KassenbelegID FROM kassenbeleg WHERE KassenblattID=" + kassenblattID.ToString() + " AND Nummer>" + Nummer.ToString() + " ORDER BY Nummer"))
			{
				dbConn.UpdateValues("kassenbeleg", "KassenbelegID=" + kassenbelegID,
					new Parameter("Nummer", dbConn.gettext("SELECT COUNT(*)+1 FROM kassenbeleg WHERE KassenblattID=" + kassenblattID.ToString() + " AND Nummer<" + currentNumber.ToString())));
				currentNumber++;
			}
		}

		/// <summary>
		/// Moves this entry to the target entry's position and shifts the rows in between. Moving 2
		/// to 4 among 1..5 turns rows 3 and 4 into 2 and 3, leaves row 5 at 5, and gives this entry
		/// 4. Moving 4 to 2 turns rows 2 and 3 into 3 and 4, and gives this entry 2. Balances are
		/// not recalculated here.
		/// </summary>
		public void NummernAktualisieren(Kassenbeleg ZielEintrag)
		{
			int quellNummer = Nummer;
			int zielNummer = ZielEintrag.Nummer;
			int currentNumber = 0;

			if (quellNummer < zielNummer)
			{
				currentNumber = Nummer;

				// wird aus Liste herausgenommen
				foreach (string kassenbelegID in dbConn.getSingleColumn("SELECT KassenbelegID FROM kassenbeleg WHERE KassenblattID=" + kassenblattID.ToString() + " AND Nummer>" + quellNummer.ToString() + " AND Nummer<=" + zielNummer.ToString() + " ORDER BY Nummer"))
				{
					dbConn.UpdateValues("kassenbeleg", "KassenbelegID=" + kassenbelegID,
						new Parameter("Nummer", currentNumber));
					currentNumber++;
				}

				// neue Nummer
				currentNumber = zielNummer + 1;

				// wieder in Liste einfügen
				foreach (string kassenbelegID in dbConn.getSingleColumn("SELECT KassenbelegID FROM kassenbeleg WHERE KassenblattID=" + kassenblattID.ToString() + " AND Nummer>=" + zielNummer.ToString() + " ORDER BY Nummer"))
				{
					dbConn.UpdateValues("kassenbeleg", "KassenbelegID=" + kassenbelegID,
						new Parameter("Nummer", currentNumber));
					currentNumber++;
				}

				// ZielEintrag.Nummer is read from that object's memory, so it is still the
				// target's old position and not its renumbered one.
				Nummer = ZielEintrag.Nummer;
				dbConn.UpdateValues("kassenbeleg", "KassenbelegID=" + ID,
								new Parameter("Nummer", Nummer));
			}
			else
			{
				// neue Position ist vor der bisherigen

				// neue Nummer
				currentNumber = zielNummer + 1;

				foreach (string kassenbelegID in dbConn.getSingleColumn("SELECT KassenbelegID FROM kassenbeleg WHERE KassenblattID=" + kassenblattID.ToString() + " AND Nummer>=" + zielNummer.ToString() + " AND Nummer < " + quellNummer.ToString() + " ORDER BY Nummer"))
				{
					dbConn.UpdateValues("kassenbeleg", "KassenbelegID=" + kassenbelegID,
						new Parameter("Nummer", currentNumber));
					currentNumber++;
				}

				Nummer = ZielEintrag.Nummer;
				dbConn.UpdateValues("kassenbeleg", "KassenbelegID=" + ID,
								new Parameter("Nummer", Nummer));
			}
		}

		/// <summary>
		/// A new entry's row already exists from the inserting constructor, so discarding it means
		/// deleting that row; Delete throws if it was already deleted.
		/// </summary>
		public void Discard()
		{
			if (isNew == true)
			{
				Delete();
			}
			modified = false;
		}

		public void Save()
		{
			// An entry is either income or expense: for example Einnahme 10 with Ausgabe 0 passes,
			// while 10 with 5 throws.
			if (einnahme != 0 && ausgabe != 0)
				throw new ZephirIllegalOperationException(Sprachtools.Translate("BetragEinnahme und BetragAusgabe dürfen nicht gleichzeitig gesetzt sein."));
			if (einnahme < 0 || ausgabe < 0)
				throw new ZephirIllegalOperationException(Sprachtools.Translate("BetragEinnahme und BetragAusgabe dürfen nicht negativ sein."));


			try
			{
				// Every field is written back by ID, and BearbeiterID becomes the ID of this
				// object's user.
				dbConn.UpdateValues("kassenbeleg", "KassenbelegID=" + ID,
					new Parameter("KassenblattID", kassenblattID),
					new Parameter("Nummer", Nummer),
					new Parameter("dateBelegDatum", belegDatum),
					new Parameter("dateLeistungsDatum", leistungsdatum),
					new Parameter("fpEinnahmen", einnahme),
					new Parameter("fpAusgaben", ausgabe),
					new Parameter("aBuchungstext", buchungsText),
					new Parameter("aBelegNr1", belegNr1),
					new Parameter("aBelegNr2", belegNr2),
					new Parameter("GegenkontoID", DbConnection.NullsafeInt(kontoID)),
					new Parameter("aGegenkontoNr", gegenkontoNr),
					new Parameter("eGegenkontoTyp", kontoArt),
					new Parameter("KostenstelleID", this.Kostenstelle),
					new Parameter("KostentraegerID", this.Kostenträger),
					new Parameter("SteuerschluesselID", stSchl),
					new Parameter("fpSteuerSatz", steuersatz),
					new Parameter("fpSteuerBetrag", steuer),
					new Parameter("bDatevAusgelagert", datevAusgelagert),
					new Parameter("DatevSteuerschluessel", datev),
					new Parameter("BearbeiterID", user.UserID),
					new Parameter("fpBestand", bestand),
					new Parameter("bVerbucht", Verbucht));
				this.isNew = false;
				this.modified = false;
			}
			catch (ZephirDuplicateEntryException)
			{
				// A duplicate-key error is reported as a failure to save the number.
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern der Nummer aufgetreten."));
			}
			catch (Exception)
			{
				// The bare throw rethrows and keeps the original stack trace.
				throw;
			}
		}

		public void SetModified()
		{
			this.modified = true;
		}

		/// <summary>
		/// Treats Betrag as a gross amount and takes out the tax it contains: 119 at a rate of 19
		/// gives 119 − 119/119×100 = 19.00. Math.Round uses banker's rounding to 2 places. Both the
		/// tax and the rate are stored, and they are zero for a zero amount, a null key or a zero
		/// rate.
		/// </summary>
		public decimal SteuerBerechnen(Decimal Betrag, Steuerschlüssel StSchl)
		{
			if (Betrag == 0 || StSchl == null)
			{
				this.steuer = 0;
				steuersatz = 0;
			}
			else if (StSchl.Steuersatz != 0)
			{
				this.steuer = Math.Round(Betrag - (Betrag / (100m + StSchl.Steuersatz) * 100m), 2);
				this.steuersatz = StSchl.Steuersatz;
			}
			else
			{
				this.steuer = 0;
				steuersatz = 0;
			}
			return steuer;
		}

		public int SteuerschlüsselPrüfen(IKontoInterface Gegenkonto)
		{			
			// Without a counter account the null key is used.
			if (Gegenkonto == null)
			{
                StSchl = FiBuParameter.NullSteuerschlüssel.ID;
                return StSchl;
			}
			// Sets the field and not the Konto property, so kontoID, gegenkontoNr and kontoArt
			// stay unchanged.
			konto = Gegenkonto;
			if (Konto.KontoArt == KontoArt.Sachkonto)
			{
				// Steuerschlüssel holen
				dbConn = user.Datenbankverbindung;
				// The general-ledger account is matched by its account number, not by its ID, and
				// the key is taken from the joined row.
				IDataReaderEx dr2 = dbConn.getResultReaderEx("SELECT * FROM steuerschluessel LEFT JOIN sachkonto ON stSchl=SteuerschluesselID WHERE sachkonto.Nummer=" + Konto.KontoNr.ToString());
				try
				{
					if (dr2.Read() == false)
						throw new ApplicationException(Sprachtools.Translate("Steuerschlüssel existiert nicht!"));
					// Going through the StSchl setter also loads the Steuerschlüssel object; an
					// invalid ID read here ends as the null key's ID.
					StSchl = dr2.GetNullsafeInt("SteuerschluesselID");
				}
				finally
				{
					if (dr2 != null)
						dr2.Dispose();
				}
			}
			else
			{
				StSchl = FiBuParameter.NullSteuerschlüssel.ID;
			}
			return StSchl;
		}

			
		/// <summary>
		/// Chooses the tax key for a pair of accounts. Customer with a Mehrwertst account gives
		/// Mehrwertsteuer, supplier with a Vorst account gives Vorsteuer, and between
		/// general-ledger accounts the Mehrwertst or Vorst side supplies its own key. Any other
		/// Kunde, Lieferant or Sachkonto pairing falls back to the null key. The parameter Konto
		/// hides the Konto property inside this method.
		/// </summary>
		public void SteuerschlüsselPrüfenKomplett(IKontoInterface Gegenkonto, IKontoInterface Konto)
		{
			// Steuerschlüssel -> Hilfsvariablen setzen
			if (Konto == null || Gegenkonto == null)
				return;
			// The early returns mean the first matching rule wins.
			if (Konto.KontoArt == KontoArt.Kunde)
			{
				if ((Gegenkonto.KontoArt == KontoArt.Sachkonto) && ((SachKonto)Gegenkonto).Funktion == KontoFunktion.Mehrwertst)
				{
					// Mehrwertsteuer
					tmpSteuerschlüssel = Gegenkonto.Steuerschlüssel.ID;
					tmpSteuerschlüsselArt = SchlüsselArt.Mehrwertsteuer;
					return;
				}
				tmpSteuerschlüssel = FiBuParameter.NullSteuerschlüssel.ID;
				tmpSteuerschlüsselArt = SchlüsselArt.NullSchlüssel;
				return;
			}
			if (Konto.KontoArt == KontoArt.Lieferant)
			{
				if ((Gegenkonto.KontoArt == KontoArt.Sachkonto) && ((SachKonto)Gegenkonto).Funktion == KontoFunktion.Vorst)
				{
					// Vorsteuer
					tmpSteuerschlüssel = Gegenkonto.Steuerschlüssel.ID;
					tmpSteuerschlüsselArt = SchlüsselArt.Vorsteuer;
					return;
				}
				tmpSteuerschlüssel = FiBuParameter.NullSteuerschlüssel.ID;
				tmpSteuerschlüsselArt = SchlüsselArt.NullSchlüssel;
				return;
			}
			// When Konto is of any kind other than Kunde, Lieferant or Sachkonto, the tmp fields
			// keep their previous values.
			if (Konto.KontoArt == KontoArt.Sachkonto)
			{
				if (Gegenkonto.KontoArt == KontoArt.Kunde && ((SachKonto)Konto).Funktion == KontoFunktion.Mehrwertst)
				{
					tmpSteuerschlüssel = Konto.Steuerschlüssel.ID;
					tmpSteuerschlüsselArt = SchlüsselArt.Mehrwertsteuer;
					return;
				}
				if (Gegenkonto.KontoArt == KontoArt.Lieferant && ((SachKonto)Konto).Funktion == KontoFunktion.Vorst)
				{
					tmpSteuerschlüssel = Konto.Steuerschlüssel.ID;
					tmpSteuerschlüsselArt = SchlüsselArt.Vorsteuer;
					return;
				}
				// The Geldkonto rules take the key from whichever side has the Mehrwertst or Vorst
				// function.
				if (Gegenkonto.KontoArt == KontoArt.Sachkonto && ((SachKonto)Konto).Funktion == KontoFunktion.Geldkonto)
				{
					if (((SachKonto)Gegenkonto).Funktion == KontoFunktion.Mehrwertst || ((SachKonto)Gegenkonto).Funktion == KontoFunktion.Vorst)
					{
						tmpSteuerschlüssel = Gegenkonto.Steuerschlüssel.ID;
						tmpSteuerschlüsselArt = (((SachKonto)Gegenkonto).Funktion == KontoFunktion.Mehrwertst) ? SchlüsselArt.Mehrwertsteuer : SchlüsselArt.Vorsteuer;
						return;
					}
				}
				if (Gegenkonto.KontoArt == KontoArt.Sachkonto && ((SachKonto)Gegenkonto).Funktion == KontoFunktion.Geldkonto && (((SachKonto)Konto).Funktion == KontoFunktion.Mehrwertst || ((SachKonto)Konto).Funktion == KontoFunktion.Vorst))
				{					
					tmpSteuerschlüssel = Konto.Steuerschlüssel.ID;
					tmpSteuerschlüsselArt = (((SachKonto)Konto).Funktion == KontoFunktion.Mehrwertst) ? SchlüsselArt.Mehrwertsteuer : SchlüsselArt.Vorsteuer;
					return;
				}
				// The KeineUmsatzbuchung rules work the same way as the Geldkonto ones.
				if (Gegenkonto.KontoArt == KontoArt.Sachkonto && ((SachKonto)Gegenkonto).Funktion == KontoFunktion.KeineUmsatzbuchung)
				{
					if (((SachKonto)Konto).Funktion == KontoFunktion.Mehrwertst || ((SachKonto)Konto).Funktion == KontoFunktion.Vorst)
					{
						tmpSteuerschlüssel = Konto.Steuerschlüssel.ID;
						tmpSteuerschlüsselArt = (((SachKonto)Konto).Funktion == KontoFunktion.Mehrwertst) ? SchlüsselArt.Mehrwertsteuer : SchlüsselArt.Vorsteuer;
						return;
					}
				}
				if (Gegenkonto.KontoArt == KontoArt.Sachkonto && ((SachKonto)Konto).Funktion == KontoFunktion.KeineUmsatzbuchung)
				{
					if (((SachKonto)Gegenkonto).Funktion == KontoFunktion.Mehrwertst || ((SachKonto)Gegenkonto).Funktion == KontoFunktion.Vorst)
					{
						tmpSteuerschlüssel = Gegenkonto.Steuerschlüssel.ID;
						tmpSteuerschlüsselArt = (((SachKonto)Gegenkonto).Funktion == KontoFunktion.Mehrwertst) ? SchlüsselArt.Mehrwertsteuer : SchlüsselArt.Vorsteuer;
						return;
					}
				}
				// Reached only for a general-ledger Konto that matched none of the rules above.
				tmpSteuerschlüssel = FiBuParameter.NullSteuerschlüssel.ID;
				tmpSteuerschlüsselArt = SchlüsselArt.NullSchlüssel;
			}
		}

		/// <summary>
		/// Lists sheets not yet posted (bVerbucht=0) that the given user has open.
		/// </summary>
		public static IList AlleOffenenKassenblätterIDs(User User)
		{
			// The user ID is concatenated into the SQL, and the IDs come back as raw column values
			// in a non-generic list.
			return User.Datenbankverbindung.getSingleColumn_Raw("SELECT KassenblattID FROM kassenblatt WHERE bVerbucht=0 AND GeoeffnetBearbeiterID=" + User.UserID.ToString() );
		}
		#endregion Methoden
	}
}
