/*
 * Keeps one open item (a row of offene_posten) in memory, either loaded by its ID or built from a
 * booking and a person account. The booking constructor derives the item type, payment type,
 * payment terms and due dates. OPVerbuchen then inserts the row and gets its ID. Later edits
 * follow the order QueryEditmode, change fields, Save, LeaveEditmode, and QueryEditmode reloads
 * the row once it has the lock. Partner, payment terms, bank connection, currency and tax key are
 * fetched on first access and cached. Static helpers list the items of a booking, pick an item
 * type, and set the Skonto deduction for many rows at once.
 */
using System;
using System.Data;
using System.Collections.Generic;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using FiBuModul.Base;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Geschäftspartner;
using FiBuModul.Zahlungsbedingungen;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Steuerschlüssel;
using WindowsControlLibrary.BankenControls.KontenControls;

namespace ReWeModul.Buchung.Data
{
	/// <summary>
	/// Remaining amounts and turnover are each split into a credit part and a debit part, and
	/// Restbetrag and Umsatz return credit minus debit. Edit locking is delegated to a
	/// DataRowLocker on the offene_posten row.
	/// </summary>
	public class OffenePosten:
		ILockableDatensatz
	{
		#region Felder

		WindowsControlLibrary.Benutzerverwaltung.User user;
		/// <summary>
		/// Taken from the user in both constructors, and every instance query and update goes
		/// through it.
		/// </summary>
		DatabaseLibrary.DbConnection dbConn;
		/// <summary>
		/// Created by Load or OPVerbuchen. Editiermodus, QueryEditmode, LeaveEditmode and Save all
		/// use it, so an item built from a booking needs OPVerbuchen before any of those are
		/// called.
		/// </summary>
		DataRowLocker rowVersionInfo;

		/// <summary>
		/// With the booking constructor this keeps its default 0 until OPVerbuchen stores the ID
		/// returned by the insert. AuslandsZV, Anzahl_ZahlungsZuordnungen and CreateRowVersionInfo
		/// all read it.
		/// </summary>
		int opID;
		int buchungID;
		int kundenID;
		/// <summary>
		/// -1 means no stored bank connection. The Bankverbindung setter writes -1 for null, and
		/// insert and update pass the value through DbConnection.NullsafeInt.
		/// </summary>
		int bankverbindungID = -1;
		int sachKontoID;
		/// <summary>
		/// -1 means no Skonto tax key. The Skontosteuerschlüssel setter writes -1 for null, and the
		/// getter only loads a key for a valid ID.
		/// </summary>
		int skontosteuerschlüsselid = -1;
		int mahnStufe;
		/// <summary>
		/// Kept in step with the währung field by the Währung setter. The getter loads the currency
		/// object from this ID when the object is missing.
		/// </summary>
		int währungID;

		string belegNr1;
		string belegNr2;
		string kontoinhaber;
		string verwZweck1;
		string verwZweck2;
		string verwZweck3;
		string verw_Zweck4;

		ZahlungsArt zahlungsArt;
		KontoArt kontoArt;
		OPTyp opTyp;
		OPStatus opStatus;

		/// <summary>
		/// Both partner fields are created on first access and then reused, so changes made
		/// elsewhere to the partner are not seen until the object is rebuilt.
		/// </summary>
		WaWi.Geschäftspartner.Geschäftspartner aktGeschäftspartner;
		WaWi.Geschäftspartner.Geschäftspartner kontoinhaberGeschäftspartner;

		FiBuModul.Base.IKontoInterface konto;
		Standardbuchung aktBuchung;
		Zahlungsbedingung aktZahlungsbedingung;
		WindowsControlLibrary.BankenControls.KontenControls.Bankverbindung bankverbindung;
		AuslandsZV auslandsZV;
		WindowsControlLibrary.Währungen.Währung währung;
        FiBuModul.Steuerschlüssel.Steuerschlüssel skontosteuerschlüssel;

		DatabaseLibrary.ZephirDate belegDatum;
		DatabaseLibrary.ZephirDate datumAusgleich;
		DatabaseLibrary.ZephirDate datumErzeugt;
		DatabaseLibrary.ZephirDate datumLtzMahn;
		DatabaseLibrary.ZephirDate datumMitSkonto1;
		DatabaseLibrary.ZephirDate datumMitSkonto2;
		DatabaseLibrary.ZephirDate datumNeuFällig;
		DatabaseLibrary.ZephirDate datumOhneSkonto;

		bool mahnen;
		bool mahnVorschlag;
		bool modified;
		bool stunden;
		bool zahlungAusgeblendet;
		bool zahlungGesperrt;
		bool zusammenfassen;
		bool zvEinzel;
		bool zvSammel;

		decimal kurs;
		decimal kursGuV;
		/// <summary>
		/// The Restbetrag setter keeps at most one of these two non-zero.
		/// </summary>
		decimal restbetragHaben;
		decimal restbetragSoll;
		decimal skontoAbzug;
		decimal skontoBetrag1;
		decimal skontoBetrag2;
		decimal umsatzHaben;
		decimal umsatzSoll;
		decimal zahlungsBetrag;
		decimal zahlungskurs;
		decimal zinsen;

		#endregion

		/// <summary>
		/// Haupt-Ctor
		/// </summary>
		/// <param name="user"></param>
		/// <param name="opID"></param>
		public OffenePosten(WindowsControlLibrary.Benutzerverwaltung.User User, int OpID)
		{
			// The connection comes from the user, so Load reads through that user's database.
			this.user = User;
			this.dbConn = this.user.Datenbankverbindung;
			this.opID = OpID;

			// Throws ApplicationException when no row has this ID, so no object is returned for a
			// missing item.
			this.Load();
		}

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="user"></param>
		/// <param name="AktBuchung"></param>
		/// <param name="Konto"></param>
		public OffenePosten(
			WindowsControlLibrary.Benutzerverwaltung.User user,
			Standardbuchung AktBuchung,
			FiBuModul.Base.IKontoInterface Konto,
			FiBuModul.Steuerschlüssel.Steuerschlüssel Skontosteuerschlüssel)
		{
			this.user = user;
			this.dbConn = this.user.Datenbankverbindung;

			this.aktBuchung = AktBuchung;
			// The booking must already have its ID here, because OPVerbuchen later writes this
			// value as BuchungID.
			this.buchungID = this.aktBuchung.ID;
			this.konto = Konto;
			this.kundenID = Konto.KundenID;
			this.kontoArt = Konto.KontoArt;
			// The property setter is used so that währungID is updated together with the currency
			// object.
			this.Währung = this.aktBuchung.Währung;
			this.kurs = this.aktBuchung.Kurs;
			this.DatumBeleg = new ZephirDate(this.aktBuchung.Belegdatum);
			// The general ledger account comes from the FiBu parameters. A customer account gets
			// the receivables account, and every other account type gets the payables account.
			this.sachKontoID = (Konto.KontoArt == FiBuModul.Base.KontoArt.Kunde) ? FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter().Forderungenkonto.ID : FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter().Verbindlichkeitenkonto.ID;
			// The setter also stores the key ID, or -1 when the key is null.
			this.Skontosteuerschlüssel = Skontosteuerschlüssel;
			this.belegNr1 = this.aktBuchung.Belegnummer1;
			this.belegNr2 = this.aktBuchung.Belegnummer2;
			this.opStatus = OPStatus.offen;

			// Besides setting the type, OPTypSetzen also switches dunning on for some debit/credit
			// combinations.
			this.OPTypSetzen(
				this.aktBuchung.KontoSoll,
				this.aktBuchung.KontoHaben,
				this.aktBuchung.Herkunft
				);
			// The creation date is read from the database server's clock.
			this.datumErzeugt = new ZephirDate(this.dbConn.GetDate());
			// Konto is cast to PersonKonto, so the call throws InvalidCastException for other
			// account types. The account's own payment type wins, and the booking's is used only
			// when the account has none.
			this.ZahlungsArt = (((PersonKonto)Konto).ZahlungsArt == null)
				? this.aktBuchung.ZahlungsArt
				: ((PersonKonto)Konto).ZahlungsArt;

			// The booking's payment terms win over the account's. If both are null the setter
			// stores null, and the getter read on the next line then falls back to the partner's
			// terms or the standard terms.
			this.Zahlungsbedingung = (this.aktBuchung.Zahlungsbedingung != null)
				? this.aktBuchung.Zahlungsbedingung
				: Konto.Zahlungsbedingung;
			// Fills the three due dates from the terms, with the document date as the start.
			this.TageBerechnen(this.Zahlungsbedingung, this.DatumBeleg.Datum);
		}

		#region Properties

		public FiBuModul.Base.ZahlungsArt ZahlungsArt
		{
			get { return this.zahlungsArt; }
			set { this.zahlungsArt = value; }
		}

		public FiBuModul.Zahlungsbedingungen.Zahlungsbedingung Zahlungsbedingung
		{
			get
			{
				// First match wins: the stored terms, then the partner's terms, then the standard
				// terms for the user. The result is cached, so later changes to the partner's
				// terms are not picked up.
				if (this.aktZahlungsbedingung == null)
				{
					if (this.Geschäftspartner.Zahlungsbedingung == null)
						this.aktZahlungsbedingung = FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.GetStandardZBedingung(user);
					else
						this.aktZahlungsbedingung = this.Geschäftspartner.Zahlungsbedingung;
				}
				return this.aktZahlungsbedingung;
			}
			set
			{
				this.aktZahlungsbedingung = value;
			}
		}

		public WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner
		{
			get
			{
				if (this.aktGeschäftspartner == null)
				{
					// Needs a valid kundenID. Both constructors set it, one through Load and one
					// from the account.
					this.aktGeschäftspartner = WaWi.Geschäftspartner.Geschäftspartner.CreateGeschäftspartner(this.kundenID);
				}
				return this.aktGeschäftspartner;
			}
		}

		public WaWi.Geschäftspartner.Geschäftspartner KontoinhaberGeschäftspartner
		{
			get
			{
				// KontoinhaberID is only set from outside. While it is not a valid ID this returns
				// null, and it tries again on the next access.
				if (this.kontoinhaberGeschäftspartner == null && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(this.KontoinhaberID))
				{
					this.kontoinhaberGeschäftspartner = WaWi.Geschäftspartner.Geschäftspartner.CreateGeschäftspartner(this.KontoinhaberID);
				}

				return this.kontoinhaberGeschäftspartner;
			}
		}

		public WindowsControlLibrary.BankenControls.KontenControls.Bankverbindung Bankverbindung
		{
			get
			{
				// A stored ID is used only when the partner also has a bank list. Otherwise the
				// partner's default account is used. If neither applies the result is null, and
				// because null is not cached, the lookup runs again on the next access.
				if (this.bankverbindung == null)
				{
					if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(this.bankverbindungID) && this.Geschäftspartner.Bankverbindungen != null)
					{
						this.bankverbindung = new WindowsControlLibrary.BankenControls.KontenControls.Bankverbindung(this.bankverbindungID);
					}
					else if (this.Geschäftspartner.Bankverbindungen != null && this.Geschäftspartner.Bankverbindungen.DefaultKonto != null)
					{
						this.bankverbindung = this.Geschäftspartner.Bankverbindungen.DefaultKonto;
					}
				}
				return this.bankverbindung;
			}
			set
			{
				// Keeps the stored ID in step with the object, so that Save and OPVerbuchen write
				// -1 when it is cleared.
				this.bankverbindung = value;
				this.bankverbindungID = (this.bankverbindung != null) ? this.bankverbindung.BankverbindungID : -1;
			}
		}

		/// <summary>
		/// Zugehörige Buchung
		/// </summary>
		public Standardbuchung AktBuchung
		{
			get
			{
				// Loaded from BuchungID on demand. It stays null while the ID is invalid, so
				// SkontoAusrechnen and SpeichernKorrektur need a valid booking.
				if (this.aktBuchung == null)
					if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(this.BuchungID))
						this.aktBuchung = new Standardbuchung(this.user, this.BuchungID);
				return this.aktBuchung;
			}
		}

		public FiBuModul.Base.KontoArt KontoArt
		{
			get { return this.kontoArt; }
		}

		/// <summary>
		/// Ausland Offene Posten
		/// </summary>
		public AuslandsZV AuslandsZV
		{
			get
			{
				if (this.auslandsZV == null)
				{
					// Built from the item ID once and cached. For a new item this must not be read
					// before OPVerbuchen has set the ID.
					this.auslandsZV = new AuslandsZV(this.ID);
				}
				return this.auslandsZV;
			}
		}

		/// <summary>
		/// Welche Währung hat dieBuchung?
		/// </summary>
		public WindowsControlLibrary.Währungen.Währung Währung
		{
			get
			{
				// Loads the currency by ID only when it is not cached yet. Because the setter
				// stores both the object and its ID, the two stay in step.
				if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(this.währungID) && this.währung == null)
				{
					this.währung = WindowsControlLibrary.Währungen.Währung.GetByID(this.währungID);
				}
				return this.währung;
			}
			set
			{
				this.währungID = DatabaseLibrary.Base.DatensatzToolkit.GetNullSafeID(value);
				this.währung = value;
			}
		}

		public FiBuModul.Base.OPTyp OffenerPostenTyp
		{
			get { return this.opTyp; }
			set { this.opTyp = value; }
		}

		public OPStatus OPStatus
		{
			get { return this.opStatus; }
			set { this.opStatus = value; }
		}

		public FiBuModul.Steuerschlüssel.Steuerschlüssel Skontosteuerschlüssel
		{
			get
			{
				if (this.skontosteuerschlüssel == null && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(this.skontosteuerschlüsselid))
				{
					this.skontosteuerschlüssel = new FiBuModul.Steuerschlüssel.Steuerschlüssel(this.user, this.skontosteuerschlüsselid);
				}

				return this.skontosteuerschlüssel;
			}
			set
			{
				this.skontosteuerschlüssel = value;
				if (this.skontosteuerschlüssel != null)
				{
					this.skontosteuerschlüsselid = this.skontosteuerschlüssel.ID;
				}
				else
				{
					this.skontosteuerschlüsselid = -1;
				}
			}
		}

		public DatabaseLibrary.ZephirDate DatumAusgleich
		{
			get { return this.datumAusgleich; }
		}

		public DatabaseLibrary.ZephirDate DatumBeleg
		{
			get
			{
				// When no document date is stored, each read returns the current date from the
				// database and does not store it. Save and OPVerbuchen then write that date.
				return (this.belegDatum != null)
					? this.belegDatum
					: new DatabaseLibrary.ZephirDate(DatabaseLibrary.DbConnection.Current.GetDateTime().Date);
			}
			set
			{
				this.belegDatum = value;
			}
		}

		public DatabaseLibrary.ZephirDate DatumErzeugt
		{
			get { return this.datumErzeugt; }
		}

		public DatabaseLibrary.ZephirDate DatumLtzMahn
		{
			get { return this.datumLtzMahn; }
			set { this.datumLtzMahn = value; }
		}

		public DatabaseLibrary.ZephirDate DatumNeuFällig
		{
			get { return this.datumNeuFällig; }
			set { this.datumNeuFällig = value; }
		}

		public DatabaseLibrary.ZephirDate DatumMitSkonto1
		{
			get { return this.datumMitSkonto1; }
			set { this.datumMitSkonto1 = value; }
		}

		public DatabaseLibrary.ZephirDate DatumMitSkonto2
		{
			get { return this.datumMitSkonto2; }
			set { this.datumMitSkonto2 = value; }
		}

		public DatabaseLibrary.ZephirDate DatumOhneSkonto
		{
			get { return this.datumOhneSkonto; }
			set { this.datumOhneSkonto = value; }
		}

		public bool Editiermodus
		{
			// Throws NullReferenceException while no locker exists, that is, before Load or
			// OPVerbuchen.
			get { return this.rowVersionInfo.Editiermodus; }
		}

		public bool IsNew
		{
			get { return false; }
		}

		public bool Mahnen
		{
			get { return this.mahnen; }
			set { this.mahnen = value; }
		}

		public bool MahnVorschlag
		{
			get { return this.mahnVorschlag; }
			set { this.mahnVorschlag = value; }
		}

		public bool Modified
		{
			get { return this.modified; }
			set { this.modified = value; }
		}

		public bool Stunden
		{
			get { return this.stunden; }
			set { this.stunden = value; }
		}

		public bool ZahlungAusgeblendet
		{
			get { return this.zahlungAusgeblendet; }
			set { this.zahlungAusgeblendet = value; }
		}

		public bool ZahlungGesperrt
		{
			get { return this.zahlungGesperrt; }
			set { this.zahlungGesperrt = value; }
		}

		public bool Zusammenfassen
		{
			get { return this.zusammenfassen; }
			set { this.zusammenfassen = value; }
		}

		public bool ZVEinzel
		{
			get { return this.zvEinzel; }
			set { this.zvEinzel = value; }
		}

		public bool ZVSammel
		{
			get { return this.zvSammel; }
			set { this.zvSammel = value; }
		}

		public decimal Kurs
		{
			get { return this.kurs; }
			set { this.kurs = value; }
		}

		public decimal KursGuV
		{
			get { return this.kursGuV; }
			set { this.kursGuV = value; }
		}

		public decimal Restbetrag
		{
			// Credit minus debit. For example, credit 0 and debit 120 gives -120.
			get { return this.restbetragHaben - this.restbetragSoll; }
			set
			{
				// A positive value goes to the credit part. Zero or a negative value goes to the
				// debit part as its absolute value. For example, -120 gives credit 0 and debit
				// 120, and 0 clears both parts.
				if (value > 0)
				{
					this.restbetragHaben = Math.Abs(value);
					this.restbetragSoll = 0;
				}
				else
				{
					this.restbetragHaben = 0;
					this.restbetragSoll = Math.Abs(value);
				}
			}
		}

		public decimal SkontoAbzug
		{
			get { return this.skontoAbzug; }
			set { this.skontoAbzug = value; }
		}

		/// <summary>
		/// Skontobetrag für Tage mit Skonto 1
		/// </summary>
		public decimal SkontoBetrag1
		{
			get { return this.skontoBetrag1; }
			set { this.skontoBetrag1 = value; }
		}

		public decimal SkontoBetrag2
		{
			get { return this.skontoBetrag2; }
			set { this.skontoBetrag2 = value; }
		}

		/// <summary>
		/// Umsatz (Differenz haben - soll)
		/// </summary>
		public decimal Umsatz
		{
			// Credit minus debit, the same as Restbetrag. Skontoabzug compares these two
			// differences in SQL to tell unpaid rows apart.
			get { return this.umsatzHaben - this.umsatzSoll; }
		}

		/// <summary>
		/// Umsatz Haben
		/// </summary>
		public decimal UmsatzHaben
		{
			get { return this.umsatzHaben; }
			set { this.umsatzHaben = value; }
		}

		/// <summary>
		/// Umsatz Soll
		/// </summary>
		public decimal UmsatzSoll
		{
			get { return this.umsatzSoll; }
			set { this.umsatzSoll = value; }
		}

		public decimal ZahlungsBetrag
		{
			get { return this.zahlungsBetrag; }
			set { this.zahlungsBetrag = value; }
		}

		public decimal Zahlungskurs
		{
			get { return this.zahlungskurs; }
			set { this.zahlungskurs = value; }
		}

		/// <summary>
		/// Zinsen für Mahnen
		/// </summary>
		public decimal Zinsen
		{
			get { return this.zinsen; }
			set { this.zinsen = value; }
		}

		public int Anzahl_ZahlungsZuordnungen
		{
			// Counts the payment assignments in the database on every read, so the value is always
			// current but costs one query each time.
			get { return Convert.ToInt32(this.dbConn.getScalar("SELECT COUNT(*) FROM opzahlungzuordnung WHERE OPID=" + this.opID.ToString())); }
		}

		public int BuchungID
		{
			get { return this.buchungID; }
		}

		public int ID
		{
			get { return this.opID; }
		}

		public int KontoinhaberID 
		{ get; set; }

		/// <summary>
		/// Mahnstufe der Kontengruppe (letzte Mahnstufe)
		/// </summary>
		private int LtzMahnStufe
		{
			// Returns the highest dunning level among this customer's items that are not settled.
			// Save copies this value to the partner.
			get
			{
				return Convert.ToInt32(
					this.dbConn.getScalar("SELECT MAX(MAHNSTUFE) FROM offene_posten WHERE KundenID=" + this.kundenID.ToString() +
					                      " AND eStatus<>" + ((int)OPStatus.ausgeglichen).ToString()));
			}
		}

		public int MahnStufe
		{
			get { return mahnStufe; }
			set { mahnStufe = value; }
		}

		public int SachKontoID
		{
			get { return this.sachKontoID; }
		}

		public int Skontosteuerschlüsselid
		{
			get { return skontosteuerschlüsselid; }
			set { skontosteuerschlüsselid = value; }
		}

		public string BelegNr1
		{
			get { return this.belegNr1; }
			set { this.belegNr1 = value; }
		}

		public string BelegNr2
		{
			get { return this.belegNr2; }
			set { this.belegNr2 = value; }
		}

		public string BelegnummerFürVerwendungszweck
		{
			get {
                // For a supplier with a non-empty second document number, that number is used.
                // Otherwise the first one is used. For example, a supplier with BelegNr2 "R-17"
                // gets "R-17", and a customer always gets BelegNr1.
                return ((Geschäftspartner.Typ == GeschäftspartnerTyp.Lieferant) && BelegNr2 != null && BelegNr2.Length > 0) ? BelegNr2 : BelegNr1; }
		}

		public string BuchungText
		{
			// Reads the booking text from the database on every access, using BuchungID.
			get { return this.dbConn.gettext("SELECT aBuchungText FROM buchung WHERE BuchungID=" + this.BuchungID.ToString()); }
		}

		public string Kontoinhaber
		{
			get { return this.kontoinhaber; }
			set { this.kontoinhaber = value; }
		}

		/// <summary>
		/// Kontonummer
		/// </summary>
		public string KontoNr
		{
			// Joins the designation of the partner's account type directly to the partner's
			// account number, with nothing between them.
			get { return Geschäftspartner.KontoArt.Bezeichnung + Geschäftspartner.KontoNr; }
		}

		public string VerwZweck1
		{
			get { return verwZweck1; }
			set { verwZweck1 = value; }
		}

		public string VerwZweck2
		{
			get { return verwZweck2; }
			set { verwZweck2 = value; }
		}

		public string VerwZweck3
		{
			get { return verwZweck3; }
			set { verwZweck3 = value; }
		}

		public string VerwZweck4
		{
			get { return verw_Zweck4; }
			set { verw_Zweck4 = value; }
		}

		#endregion

		#region Methoden

		/// <summary>
		/// Erzeugt Locking- und Update-Daten zu einer Zeile und gibt sie zurück
		/// </summary>
		/// <returns></returns>
		private DataRowLocker CreateRowVersionInfo()
		{
			// The locker is keyed on table, key column and item ID, so it has to be created after
			// the ID is known.
			return new DataRowLocker(this.user, "offene_posten", "OPID", this.ID);
		}

		public void Delete()
		{
		}

		public void LeaveEditmode()
		{
			this.rowVersionInfo.LeaveEditmode();
		}

		public decimal KursGuVBerechnen(
			bool KursSetzen,
			FiBuModul.Base.IKontoInterface KontoSoll,
			FiBuModul.Base.IKontoInterface KontoHaben,
			bool IsFremdwährung,
			int NachkommaStellen,
			FiBuModul.Steuerschlüssel.Steuerschlüssel AktSteuerschlüssel)
		{
			decimal ergebnis;
			// The conversion works on the absolute remaining amount, and the sign is handled later
			// through habenGrößer.
			decimal restbetrag = Math.Abs(this.Restbetrag);
			// Gains or losses from exchange rates are only computed for foreign-currency items
			// that are not in the client's currency and whose booking rate differs from the
			// payment rate. In every other case the remaining amount is returned and KursGuV is
			// reset to 0.
			if (IsFremdwährung &&
				 this.Kurs != this.Zahlungskurs &&
				 this.Währung.ID == this.währung.ID &&
				 this.Währung.ID != WindowsControlLibrary.Mandanten.Mandant.Current.WährungID)
			{
				// Conversion only happens with no tax key or the null tax key. Any other key
				// returns the plain remaining amount and no rate difference.
				if (AktSteuerschlüssel == null || (AktSteuerschlüssel.ID == FiBuModul.FiBuEinrichtung.FiBuParameter.NullSteuerschlüssel.ID))
				{
					// The amount is converted at the booking rate, then divided by the payment
					// rate, and rounded at each step. For example, remaining 100, Kurs 1.2,
					// Zahlungskurs 1.25 and 2 decimals give 120.00 and then 96.00.
					ergebnis = FMath.Round((FMath.Round(restbetrag * this.Kurs, NachkommaStellen) / this.Zahlungskurs), NachkommaStellen);
					// habenGrößer starts true for credit notes. It flips once if either turnover
					// is negative and flips again if either account is a supplier account.
					bool habenGrößer = (this.OffenerPostenTyp == FiBuModul.Base.OPTyp.Gutschrift);
					if ((this.UmsatzSoll < 0) ||
						(this.UmsatzHaben < 0))
						habenGrößer = !habenGrößer;
					if (
						(KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Lieferant) ||
						(KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Lieferant)
						)
						habenGrößer = !habenGrößer;
					// With the numbers above, habenGrößer true gives KursGuV 100 - 96 = 4 and
					// false gives -4. When KursSetzen is false, KursGuV is left unchanged on this
					// path.
					if (KursSetzen)
					{
						if (habenGrößer)
							this.KursGuV = restbetrag - ergebnis;
						else
							this.KursGuV = ergebnis - restbetrag;
					}
				}
				else
				{
					ergebnis = restbetrag;
					this.KursGuV = 0;
				}
			}
			else
			{
				ergebnis = restbetrag;
				this.KursGuV = 0;
			}
			return ergebnis;
		}

		/// <summary>
		/// Einlesen der Daten des OP'S aus der DB
		/// </summary>
		private void Load()
		{
			// Reads the whole row by its ID. Every field is overwritten, which is how
			// QueryEditmode discards in-memory changes.
			string sql = "SELECT * FROM offene_posten WHERE OPID=" + this.ID.ToString();
			using (IDataReaderEx result = this.dbConn.getResultReaderEx(sql))
			{
				// A missing row throws a translated ApplicationException.
				if (!result.Read())
					throw new ApplicationException(Sprachtools.Translate("Der Datensatz konnte nicht gefunden werden."));

				this.buchungID = result.GetNullsafeInt("BuchungID");
				this.kundenID = result.GetNullsafeInt("KundenID");
				this.belegNr1 = result.GetString("aBelegNr1");
				this.belegNr2 = result.GetString("aBelegNr2");
				this.datumErzeugt = result.GetZephirDate("dateErzeugt");
				this.datumAusgleich = result.GetZephirDate("dateAusgleich");
				this.datumMitSkonto1 = result.GetZephirDate("dateFaelligMitSK1");
				this.datumMitSkonto2 = result.GetZephirDate("dateFaelligMitSK2");
				this.datumOhneSkonto = result.GetZephirDate("dateFaelligOhneSK");
				this.datumNeuFällig = result.GetZephirDate("dateNeuFaellig");
				this.datumLtzMahn = result.GetZephirDate("dateLtzMahn");
				this.belegDatum = result.GetZephirDate("dateBelegDatum");
				this.kontoArt = FiBuModul.Base.KontoArt.GetByID(result.GetInt32("eKontoArt"));
				this.mahnStufe = result.GetInt32("MahnStufe");
				this.opTyp = OPTyp.GetByID(result.GetInt32("eOPTyp"));
				this.opStatus = (OPStatus)result.GetInt32("eStatus");
				this.sachKontoID = result.GetNullsafeInt("SachKontoID");
                // The tax key column is converted with DbConnection.DBToInt instead of the reader
                // getters used for the other columns.
                this.skontosteuerschlüsselid = DbConnection.DBToInt(result.GetValue("SkontoSteuerschluessel"));
				this.skontoBetrag1 = result.GetDecimal("fpSkontoBetrag1");
				this.skontoBetrag2 = result.GetDecimal("fpSkontoBetrag2");
				this.umsatzHaben = result.GetDecimal("fpUmsatzHaben");
				this.umsatzSoll = result.GetDecimal("fpUmsatzSoll");
				this.restbetragHaben = result.GetDecimal("fpRestbetragHaben");
				this.restbetragSoll = result.GetDecimal("fpRestbetragSoll");
				this.zinsen = result.GetDecimal("fpZinsen");
				this.mahnen = result.GetBoolean("bMahnStatus");
				this.mahnVorschlag = result.GetBoolean("bMahnVorschlag");
				this.stunden = result.GetBoolean("bStunden");
				this.zahlungsArt = ZahlungsArt.GetByID(result.GetInt32("eZahlungsart"));
				this.zusammenfassen = result.GetBoolean("bZusammenfassen");
				this.ZahlungGesperrt = result.GetBoolean("bZahlungGesperrt");
				this.zahlungAusgeblendet =
					result.GetBoolean("bZahlungAusgeblendet");
				this.zvEinzel = result.GetBoolean("bZVEinzel");
				this.zvSammel = result.GetBoolean("bZVSammel");
				this.skontoAbzug = result.GetDecimal("fpSkontoAbzug");
				this.zahlungsBetrag = result.GetDecimal("fpZahlungsBetrag");
				this.bankverbindungID = result.GetNullsafeInt("BankverbindungID");
				this.verwZweck1 = result.GetString("aVerwZweck1");
				this.verwZweck2 = result.GetString("aVerwZweck2");
				this.verwZweck3 = result.GetString("aVerwZweck3");
				this.verw_Zweck4 = result.GetString("aVerwZweck4");
				this.kurs = result.GetDecimal("fpKurs");
				this.zahlungskurs = result.GetDecimal("fpZahlungsKurs");
				// Only the currency ID is read. The currency object is loaded by the Währung
				// getter when it is needed.
				this.währungID = result.GetInt32("waehrungID");
			}

			// The locker is created only once, so a reload from QueryEditmode keeps the same
			// locker and its edit state.
			if (this.rowVersionInfo == null)
				this.rowVersionInfo = this.CreateRowVersionInfo();
		}

		public void OPAusbuchen(DatabaseLibrary.ZephirDate Date)
		{
			try
			{
				// Gets the lock and reloads the row, so in-memory changes made before this call
				// are replaced by the stored values. If the item is already in edit mode, the
				// method goes on without reloading.
				this.QueryEditmode();
				// A settled item has a settlement date, is blocked for payment and has no
				// remaining amount. These are written together with Save.
				this.opStatus = OPStatus.ausgeglichen;
				this.datumAusgleich = Date;
				this.zahlungGesperrt = true;
				this.restbetragSoll = 0;
				this.restbetragHaben = 0;
				this.Save();
				this.LeaveEditmode();
                return;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// Runs on every path, including after an exception from QueryEditmode or Save, so
				// the lock is always released.
				this.LeaveEditmode();
			}
		}

		public void OPRückgängigAusbuchen(decimal BuchungsBetrag, decimal Skontobetrag)
		{
			try
			{
				// Only the in-memory fields change. The caller has to call Save to persist the
				// reopened item.
				decimal Restbetrag = BuchungsBetrag;
				decimal Skonto = Skontobetrag;
				this.SkontoAbzug = Skonto;
				this.opStatus = OPStatus.offen;
				this.datumAusgleich = null;
				this.zahlungGesperrt = false;
				// The sign of the current remaining amount is flipped, then booking amount plus
				// Skonto is subtracted. For example, remaining 0, booking 95 and Skonto 5 give
				// -100, which is debit 100. Remaining 20 would give -120.
				this.Restbetrag *= -1;
				this.Restbetrag += -1 * (Restbetrag + Skonto);
				// The payment amount takes the new signed remaining amount, for example -100.
				this.ZahlungsBetrag = this.Restbetrag;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public void OPLöschen(Standardbuchung AktBuchung)
		{
			// Rows of this item in the dependent tables are removed first. The last statement then
			// deletes every open item of the given booking, which can be more than this one row.
			this.dbConn.nonquery("DELETE FROM opmeldedatensatz WHERE OPID=" + this.ID.ToString());
			this.dbConn.nonquery("DELETE FROM opauslandszv WHERE OPID=" + this.ID.ToString());
			this.dbConn.nonquery("DELETE FROM offene_posten WHERE BuchungID=" + AktBuchung.ID.ToString());
		}

		/// <summary>
		/// Sets the item type from the debit account, the credit account and the origin, with the
		/// same checks and order as OPTypSelektieren. Two branches also switch dunning on.
		/// </summary>
		public void OPTypSetzen(FiBuModul.Base.IKontoInterface KontoSoll, FiBuModul.Base.IKontoInterface KontoHaben, Herkunft herkunft)
		{
			// With one side missing, only the account type of the other side counts. For example,
			// no debit account and a supplier on the credit side gives an invoice.
			if (KontoSoll == null)
			{
				this.opTyp = (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Lieferant)
					? FiBuModul.Base.OPTyp.Rechnung
					: FiBuModul.Base.OPTyp.Gutschrift;
				return;
			}
			if (KontoHaben == null)
			{
				this.opTyp = (KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Lieferant)
					? FiBuModul.Base.OPTyp.Gutschrift
					: FiBuModul.Base.OPTyp.Rechnung;
				return;
			}
			// A customer on the debit side against a VAT account, or a booking from WaWi, payment
			// transactions or AT_Rep, becomes an invoice with dunning on.
			if (KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Kunde)
			{
				if (KontoHaben.Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst || herkunft == Herkunft.WaWi || herkunft == Herkunft.Zahlungsverkehr || herkunft == Herkunft.AT_Rep)
				{
					this.opTyp = FiBuModul.Base.OPTyp.Rechnung;
					this.mahnen = true;
					return;
				}
			}
			if (KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst || herkunft == Herkunft.WaWi || herkunft == Herkunft.Zahlungsverkehr || herkunft == Herkunft.AT_Rep)
			{
				if (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Kunde)
				{
					this.opTyp = FiBuModul.Base.OPTyp.Gutschrift;
					return;
				}
			}
			// A supplier on the debit side against an input-tax account, or with one of those
			// three origins, becomes a credit note with dunning on.
			if (KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Lieferant)
			{
				if (KontoHaben.Funktion == FiBuModul.Base.KontoFunktion.Vorst || herkunft == Herkunft.WaWi || herkunft == Herkunft.Zahlungsverkehr || herkunft == Herkunft.AT_Rep)
				{
					this.opTyp = FiBuModul.Base.OPTyp.Gutschrift;
					this.mahnen = true;
					return;
				}
			}
			if (KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.Vorst || herkunft == Herkunft.WaWi || herkunft == Herkunft.Zahlungsverkehr || herkunft == Herkunft.AT_Rep)
			{
				if (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Lieferant)
				{
					this.opTyp = FiBuModul.Base.OPTyp.Rechnung;
					return;
				}
			}
			// When none of the checks above match, the item is a transfer.
			this.opTyp = FiBuModul.Base.OPTyp.Umbuchung;
		}

		public void OPVerbuchen()
		{
			// A new item starts with its remaining amount equal to its turnover, both in memory
			// and in the inserted row.
			this.restbetragSoll = this.UmsatzSoll;
			this.restbetragHaben = this.UmsatzHaben;

			// Reads this.konto, which only the booking constructor sets, so this is meant for
			// items built from a booking. The status is always inserted as open, and the Skonto
			// amounts are rounded with FMath.Round's default.
			this.opID =
				this.dbConn.InsertValues_ID("offene_posten",
				                     new DatabaseLibrary.Parameter("BuchungID", this.BuchungID),
				                     new DatabaseLibrary.Parameter("KundenID", this.konto.KundenID),
				                     new DatabaseLibrary.Parameter("SachKontoID", this.SachKontoID),
				                     new DatabaseLibrary.Parameter("SkontoSteuerschluessel", this.skontosteuerschlüsselid),
				                     new DatabaseLibrary.Parameter("eZahlungsart", this.ZahlungsArt),
				                     new DatabaseLibrary.Parameter("EOPTYP", this.OffenerPostenTyp),
				                     new DatabaseLibrary.Parameter("fpUmsatzSoll", this.UmsatzSoll),
				                     new DatabaseLibrary.Parameter("fpUmsatzHaben", this.UmsatzHaben),
				                     new DatabaseLibrary.Parameter("fpRestbetragSoll", this.UmsatzSoll),
				                     new DatabaseLibrary.Parameter("fpRestbetragHaben", this.UmsatzHaben),
				                     new DatabaseLibrary.Parameter("eKontoArt", this.konto.KontoArt),
				                     new DatabaseLibrary.Parameter("dateErzeugt", this.DatumErzeugt),
				                     new DatabaseLibrary.Parameter("dateFaelligmitSK1", this.DatumMitSkonto1),
				                     new DatabaseLibrary.Parameter("dateFaelligmitSK2", this.DatumMitSkonto2),
				                     new DatabaseLibrary.Parameter("dateFaelligohneSK", this.DatumOhneSkonto),
				                     new DatabaseLibrary.Parameter("aBelegNr1", this.BelegNr1),
									 new DatabaseLibrary.Parameter("aBelegNr2", this.BelegNr2),
									 new DatabaseLibrary.Parameter("fpSkontoBetrag1", FMath.Round(this.SkontoBetrag1)),
				                     new DatabaseLibrary.Parameter("fpSkontoBetrag2", FMath.Round(this.SkontoBetrag2)),
				                     new DatabaseLibrary.Parameter("dateBelegdatum", this.DatumBeleg),
				                     new DatabaseLibrary.Parameter("bMahnstatus", this.Mahnen),
				                     new DatabaseLibrary.Parameter("eStatus", OPStatus.offen),
				                     new DatabaseLibrary.Parameter("BankverbindungID", DbConnection.NullsafeInt(this.bankverbindungID)),
				                     new DatabaseLibrary.Parameter("fpKurs", this.Kurs),
				                     new DatabaseLibrary.Parameter("waehrungID", this.Währung));

			// A new locker is created for the new ID, so the item can be edited and saved right
			// after the insert.
			this.rowVersionInfo = this.CreateRowVersionInfo();
		}

		public bool QueryEditmode()
		{
			try
			{
				// True means the lock was just acquired, and the row is then reloaded so that the
				// saved state is edited. False means this object already holds edit mode.
				if (this.rowVersionInfo.QueryEditmode())
				{
					this.Load();
					return true;
				}
				else
					return false; //already in editmode
			}
			catch (EditmodeFailedException ex)
			{
				// A lock held by another user becomes an ApplicationException whose translated
				// message names that user.
				throw new ApplicationException(Sprachtools.Translate("Der Offene Posten kann nicht bearbeitet werden, da er bereits von {0} bearbeitet wird", ex.User.VollName));
			}
		}

		public void Discard()
		{
			// Only the flag is reset. Field values are not reverted, and a later QueryEditmode is
			// what reloads the row.
			this.modified = false;
		}

		public void Save()
		{
			// Writes the editable columns by item ID. BuchungID, KundenID, the turnover and the
			// creation date are not written. DatumBeleg goes through its getter, so a missing
			// document date is saved as today.
			this.dbConn.UpdateValues("offene_posten", "OPID=" + this.ID.ToString(),
				new DatabaseLibrary.Parameter("eZahlungsart", this.ZahlungsArt),
				new DatabaseLibrary.Parameter("eStatus", this.OPStatus),
				new DatabaseLibrary.Parameter("bMahnstatus", this.Mahnen),
				new DatabaseLibrary.Parameter("bMahnVorschlag", this.MahnVorschlag),
				new DatabaseLibrary.Parameter("dateNeuFaellig", this.DatumNeuFällig),
				new DatabaseLibrary.Parameter("dateAusgleich", this.DatumAusgleich),
				new DatabaseLibrary.Parameter("dateLtzMahn", this.DatumLtzMahn),
				new DatabaseLibrary.Parameter("MahnStufe", this.MahnStufe),
				new DatabaseLibrary.Parameter("bStunden", this.Stunden),
				new DatabaseLibrary.Parameter("fpZinsen", this.Zinsen),
				new DatabaseLibrary.Parameter("fpRestbetragSoll", this.restbetragSoll),
				new DatabaseLibrary.Parameter("fpRestbetragHaben", this.restbetragHaben),
				new DatabaseLibrary.Parameter("dateFaelligmitSK1", this.DatumMitSkonto1),
				new DatabaseLibrary.Parameter("dateFaelligmitSK2", this.DatumMitSkonto2),
				new DatabaseLibrary.Parameter("dateFaelligohneSK", this.DatumOhneSkonto),
				new DatabaseLibrary.Parameter("fpSkontoBetrag1", this.SkontoBetrag1),
				new DatabaseLibrary.Parameter("fpSkontoBetrag2", this.SkontoBetrag2),
                new DatabaseLibrary.Parameter("SkontoSteuerschluessel", this.skontosteuerschlüsselid),
				new DatabaseLibrary.Parameter("aBelegNr1", this.BelegNr1),
				new DatabaseLibrary.Parameter("aBelegNr2", this.BelegNr2),
                new DatabaseLibrary.Parameter("dateBelegdatum", this.DatumBeleg),
				new DatabaseLibrary.Parameter("bZusammenfassen", this.Zusammenfassen),
                new DatabaseLibrary.Parameter("bZahlungGesperrt", this.ZahlungGesperrt),
				new DatabaseLibrary.Parameter("bZahlungAusgeblendet", this.zahlungAusgeblendet),
				new DatabaseLibrary.Parameter("bZVEinzel", this.ZVEinzel),
				new DatabaseLibrary.Parameter("bZVSammel", this.ZVSammel),
				new DatabaseLibrary.Parameter("fpSkontoAbzug", this.SkontoAbzug),
				new DatabaseLibrary.Parameter("fpZahlungsBetrag", this.ZahlungsBetrag),
				new DatabaseLibrary.Parameter("BankverbindungID", DbConnection.NullsafeInt(this.bankverbindungID)),
				new DatabaseLibrary.Parameter("aVerwZweck1", this.VerwZweck1),
				new DatabaseLibrary.Parameter("aVerwZweck2", this.VerwZweck2),
				new DatabaseLibrary.Parameter("aVerwZweck3", this.VerwZweck3),
				new DatabaseLibrary.Parameter("aVerwZweck4", this.VerwZweck4),
				new DatabaseLibrary.Parameter("fpKurs", this.Kurs),
				new DatabaseLibrary.Parameter("fpZahlungsKurs", this.Zahlungskurs),
				new DatabaseLibrary.Parameter("WaehrungID", this.Währung)
			);
			this.modified = false;

			// Marks the row as modified in the locker after the update has gone through.
			this.rowVersionInfo.Modify();
			// The Bankverbindung getter may load the partner's default account here. When that
			// account has a bank list, the list is saved as well.
			if (this.Bankverbindung != null && this.Bankverbindung.Bankverbindungen != null)
			{
				this.Bankverbindung.Bankverbindungen.Save();
			}
			// This runs after the update, so the MAX query already sees this item's new dunning
			// level and status. A settled item no longer counts.
			this.Geschäftspartner.MahnStufeID = this.LtzMahnStufe;
			this.Geschäftspartner.SaveLtzMahnung();
		}

		public void SetModified()
		{
			this.modified = true;
		}

		public void SkontoAusrechnen()
		{
			// Skonto amounts are only computed when the booking allows Skonto. Otherwise both are
			// set to 0.
			if (this.AktBuchung.SkontoEin)
			{
				decimal restbetrag = this.Restbetrag;
				// Each amount is the absolute difference between the remaining amount and
				// FMath.ProzentAbschlagen applied to it at the terms' rate, rounded to the
				// currency's decimals. Remaining amounts that are credit or debit give the same
				// positive discount.
				this.skontoBetrag1 = FMath.Round(Math.Abs(restbetrag - FMath.ProzentAbschlagen(restbetrag, this.Zahlungsbedingung.SkontoSatz)), this.Währung.Nachkommastellen);
				this.skontoBetrag2 = FMath.Round(Math.Abs(restbetrag - FMath.ProzentAbschlagen(restbetrag, this.Zahlungsbedingung.SkontoSatz2)), this.Währung.Nachkommastellen);
			}
			else
			{
				this.skontoBetrag1 = 0;
				this.skontoBetrag2 = 0;
			}
		}

		public void SpeichernKorrektur()
		{
			// The shift is the stored document date minus the booking's document date. For
			// example, 10th minus 15th gives -5 days, so subtracting it moves each due date 5 days
			// later and keeps its distance to the new document date.
			TimeSpan timeSpan = this.DatumBeleg.Datum.Subtract(this.AktBuchung.Belegdatum.Date);
			// Only the document numbers, the document date and the three due dates are written.
			// The in-memory fields of this object keep their old values.
			this.dbConn.UpdateValues(
				"offene_posten", "OPID=" + this.ID.ToString(), new DatabaseLibrary.Parameter("aBelegNr1", this.AktBuchung.Belegnummer1),
				new DatabaseLibrary.Parameter("aBelegNr2", this.AktBuchung.Belegnummer2),
				new DatabaseLibrary.Parameter("dateFaelligmitSK1", this.DatumMitSkonto1.Datum.Subtract(timeSpan)),
				new DatabaseLibrary.Parameter("dateFaelligmitSK2", this.DatumMitSkonto2.Datum.Subtract(timeSpan)),
				new DatabaseLibrary.Parameter("dateFaelligohneSK", this.DatumOhneSkonto.Datum.Subtract(timeSpan)),
				new DatabaseLibrary.Parameter("dateBelegdatum", this.AktBuchung.Belegdatum));
		}

		public void TageBerechnen(FiBuModul.Zahlungsbedingungen.Zahlungsbedingung Zahlungsbedingung, DateTime BelegDatum)
		{
			// A fixed due date in the terms wins. Otherwise the date is computed from the document
			// date with net days, fixed dates and the following-month rule. The terms must not be
			// null.
			if (Zahlungsbedingung.DatumFällig != null)
				this.DatumOhneSkonto = Zahlungsbedingung.DatumFällig;
			else
				this.DatumOhneSkonto = FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(BelegDatum, Zahlungsbedingung.NettoTage, Zahlungsbedingung.FixeTermine, Zahlungsbedingung.Folgemonat);
			// With a Skonto rate of 0 the Skonto date falls back to net days. For example, rate 0
			// and 30 net days make the first Skonto date equal to the net due date.
			if (Zahlungsbedingung.DatumSkonto1 != null)
				this.DatumMitSkonto1 = Zahlungsbedingung.DatumSkonto1;
			else
				this.DatumMitSkonto1 = (Zahlungsbedingung.SkontoSatz > 0) ?
					FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(BelegDatum, Zahlungsbedingung.SkontoTage, Zahlungsbedingung.FixeTermine, Zahlungsbedingung.Folgemonat) :
					FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(BelegDatum, Zahlungsbedingung.NettoTage, Zahlungsbedingung.FixeTermine, Zahlungsbedingung.Folgemonat);
			// The second Skonto date follows the same rule with the second rate and its own days.
			if (Zahlungsbedingung.DatumSkonto2 != null)
				this.DatumMitSkonto2 = Zahlungsbedingung.DatumSkonto2;
			else
				this.DatumMitSkonto2 = (Zahlungsbedingung.SkontoSatz2 > 0) ?
					FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(BelegDatum, Zahlungsbedingung.SkontoTage2, Zahlungsbedingung.FixeTermine, Zahlungsbedingung.Folgemonat) :
					FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(BelegDatum, Zahlungsbedingung.NettoTage, Zahlungsbedingung.FixeTermine, Zahlungsbedingung.Folgemonat);
		}

		/// <summary>
		/// Converts a stored amount for display, based on three currencies: the item's, the
		/// client's and the current booking's. The result is always rounded to 2 decimals.
		/// </summary>
		public decimal WertAnzeigen(decimal Wert)
		{
			// With no current booking, the amount is multiplied by Kurs only when the item is not
			// in the client's currency.
			if (Standardbuchung.AktuelleBuchung == null)
				return WertAnzeigen(Wert, 2, (this.währungID != WindowsControlLibrary.Mandanten.Mandant.Current.WährungID));
			int MandantID = WindowsControlLibrary.Mandanten.Mandant.Current.WährungID;
			WindowsControlLibrary.Währungen.Währung Buchungswährung = Standardbuchung.AktuelleBuchung.Währung;
			bool IsFremdwährung = (this.währungID != MandantID);
			bool FWMOPBuchungswährung = (this.währungID != Buchungswährung.ID);
			bool FWMMandantBuchungswährung = (MandantID != Buchungswährung.ID);

            // For a booking in a foreign currency, items in that same currency are multiplied by
            // their rate, for example 50 at Kurs 1.1 gives 55.00. Items in another currency come
            // back unchanged.
            if (FWMMandantBuchungswährung)
            {
                if (FWMOPBuchungswährung)
                    return Wert;
                else
                    return FMath.Round(Wert * kurs, 2);
            }
            else
            {
                // With the booking in the client's currency, IsFremdwährung and
                // FWMOPBuchungswährung always have the same value, so the amount comes back
                // unchanged whether the item is in the client's currency or a foreign one.
                if (!(IsFremdwährung || FWMOPBuchungswährung || FWMMandantBuchungswährung))
                    return Wert;
                else
                {
                    if (IsFremdwährung && FWMOPBuchungswährung)
                        return Wert;
                    else
                        return WertAnzeigen(Wert, 2, FWMOPBuchungswährung);
                }
            }
            
        }

		public decimal WertAnzeigen(decimal Wert, int WährungsNKS, bool IstFremdwährung)
		{
			// Multiplies by the item's rate and rounds to the given decimals only for foreign
			// currency. Otherwise the amount is returned as given.
			if (IstFremdwährung)
				return FMath.Round(Wert * this.Kurs, WährungsNKS);
			return Wert;
		}

		/// <summary>
		/// The inverse of WertAnzeigen. It has the same currency cases, but divides by the rate
		/// instead of multiplying.
		/// </summary>
		public decimal WertEingeben(decimal Wert)
		{
			if (Standardbuchung.AktuelleBuchung == null)
				return WertEingeben(Wert, 2, (this.währungID != WindowsControlLibrary.Mandanten.Mandant.Current.WährungID));
			int MandantID = WindowsControlLibrary.Mandanten.Mandant.Current.WährungID;
			WindowsControlLibrary.Währungen.Währung Buchungswährung = Standardbuchung.AktuelleBuchung.Währung;
			bool IsFremdwährung = (this.währungID != MandantID);
			bool FWMOPBuchungswährung = (this.währungID != Buchungswährung.ID);
			bool FWMMandantBuchungswährung = (MandantID != Buchungswährung.ID);

			// For a booking in a foreign currency, items in the same currency are divided by their
			// rate, for example 55 at Kurs 1.1 gives 50.00. A Kurs of 0 throws
			// DivideByZeroException.
			if (FWMMandantBuchungswährung)
				if (FWMOPBuchungswährung)
					return Wert;
				else
					return FMath.Round(Wert / kurs, 2);
			else
			{
				// As in WertAnzeigen, a booking in the client's currency makes the two flags
				// equal, so the input comes back unchanged.
				if (!IsFremdwährung && !FWMOPBuchungswährung && !FWMMandantBuchungswährung)
					return Wert;
				else
				{
					if (IsFremdwährung && FWMOPBuchungswährung)
						return Wert;
					else
						return WertEingeben(Wert, 2, FWMOPBuchungswährung);
				}
			}
		}

		public decimal WertEingeben(decimal Wert, int WährungsNKS, bool IstFremdwährung)
		{
			// Divides by the item's rate only for foreign currency and rounds to the given
			// decimals. A zero rate throws DivideByZeroException.
			if (IstFremdwährung)
				return FMath.Round(Wert / this.Kurs, WährungsNKS);
			return Wert;
		}

		/// <summary>
		/// Offene Posten für die übergebene Buchung ausgeben
		/// </summary>
		public static List<OffenePosten> OffenePostenAusgeben(int UrBuchungID)
		{
			// Returns an empty list when the booking has no open items.
			List<OffenePosten> OPListe = new List<OffenePosten>();
			DatabaseLibrary.DbConnection DBconn = WindowsControlLibrary.Benutzerverwaltung.User.Current.Datenbankverbindung;

			string sqlString = "SELECT op.OPID \n" +
				"FROM offene_posten op \n" +
				"WHERE op.BuchungID=" + UrBuchungID.ToString();

			// Uses the current user's connection. Each row found is fully loaded through the ID
			// constructor, which runs its own query per item.
			using (IDataReaderEx result = DBconn.getResultReaderEx(sqlString))
			{
				while (result.Read())
				{
					int OPID = result.GetInt32("OPID");
					OffenePosten op = new OffenePosten(WindowsControlLibrary.Benutzerverwaltung.User.Current, OPID);
					OPListe.Add(op);
				}
			}

			return OPListe;
		}

		/// <summary>
		/// Returns the same type OPTypSetzen would set, but changes no state and does not set
		/// dunning. The checks in both methods have to be kept in the same order.
		/// </summary>
		public static FiBuModul.Base.OPTyp OPTypSelektieren(FiBuModul.Base.IKontoInterface KontoSoll, FiBuModul.Base.IKontoInterface KontoHaben, Herkunft herkunft)
		{
			if (KontoSoll == null)
			{
				if (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Lieferant)
				{
					return FiBuModul.Base.OPTyp.Rechnung;
				}
				else return FiBuModul.Base.OPTyp.Gutschrift;
			}
			if (KontoHaben == null)
			{
				if (KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Lieferant)
				{
					return FiBuModul.Base.OPTyp.Gutschrift;
				}
				else return FiBuModul.Base.OPTyp.Rechnung;
			}
			if (KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Kunde)
			{
				if (KontoHaben.Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst || herkunft == Herkunft.WaWi || herkunft == Herkunft.Zahlungsverkehr || herkunft == Herkunft.AT_Rep)
				{
					return FiBuModul.Base.OPTyp.Rechnung;
				}
			}
			if (KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst || herkunft == Herkunft.WaWi || herkunft == Herkunft.Zahlungsverkehr || herkunft == Herkunft.AT_Rep)
			{
				if (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Kunde)
				{
					return FiBuModul.Base.OPTyp.Gutschrift;
				}
			}
			if (KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Lieferant)
			{
				if (KontoHaben.Funktion == FiBuModul.Base.KontoFunktion.Vorst || herkunft == Herkunft.WaWi || herkunft == Herkunft.Zahlungsverkehr || herkunft == Herkunft.AT_Rep)
				{
					return FiBuModul.Base.OPTyp.Gutschrift;
				}
			}
			if (KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.Vorst || herkunft == Herkunft.WaWi || herkunft == Herkunft.Zahlungsverkehr || herkunft == Herkunft.AT_Rep)
			{
				if (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Lieferant)
				{
					return FiBuModul.Base.OPTyp.Rechnung;
				}
			}
			return FiBuModul.Base.OPTyp.Umbuchung;
		}

		/// <summary>
		/// Setzt den Skontoabzug offener Posten auf den zu diesem Stichtag gültigen Skontobetrag.
		/// </summary>
		public static void Skontoabzug(DatabaseLibrary.ZephirDate Datum, FiBuModul.Base.IKontoInterface Konto)
		{
			// A missing date returns at once and changes nothing.
			if (Datum == null)
				return;
			DatabaseLibrary.DbConnection dbConn = DatabaseLibrary.DbConnection.Current;
			try
			{
				// Only rows with status value 1 that are not in single or collective payment are
				// touched. An account limits the rows to its customer, and without one every
				// customer is affected.
				string whereUpdate = " WHERE eStatus=1 AND bZVEinzel=0 AND bZVSammel=0 " + ((Konto != null) ? "AND KundenID=" + Konto.KundenID.ToString() : "");
				// The reset and both assignments run in one transaction, so a failure rolls back
				// all three and the exception is rethrown.
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.nonquery("UPDATE offene_posten SET fpSkontoabzug=0" + whereUpdate);
				// After the reset to 0, only rows whose remaining amount still equals their
				// turnover get a deduction, as the inline comment says.
				whereUpdate += " AND (fpUmsatzHaben - fpUmsatzSoll) = (fpRestbetragHaben - fpRestbetragSoll)"; //damit nur Rechnung für die Berechnung herangezogen werden
				// The second Skonto is set first and the first Skonto overwrites it, so the first
				// one wins while its period is still open. For example, Datum the 5th with SK1
				// until the 3rd and SK2 until the 10th gives Skonto 2, and Datum the 1st gives
				// Skonto 1.
				dbConn.nonquery("UPDATE offene_posten SET fpSkontoabzug=fpSkontobetrag2" + whereUpdate + " AND dateFaelligmitSK2>=" + DatabaseLibrary.DbTools.DateToDBValue(Datum.Datum));
				dbConn.nonquery("UPDATE offene_posten SET fpSkontoabzug=fpSkontobetrag1" + whereUpdate + " AND dateFaelligmitSK1>=" + DatabaseLibrary.DbTools.DateToDBValue(Datum.Datum));
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw ex;
			}
		}
		#endregion
	}
}
