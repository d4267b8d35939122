using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using System.Threading;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using Daten;

using FiBuModul.Buchungsperiode;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Zahlungsbedingungen;
using WindowsControlLibrary;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BankenControls.KontenControls;
using WindowsControlLibrary.Globalization;
using FiBuModul.Steuerschlüssel;

namespace FiBuModul.Base
{
	/// <summary>
	/// Die Klasse repräsentiert ein persönliches Konto
	/// </summary>
	public class PersonKonto : IKontoInterface, DatabaseLibrary.Base.ILockableDatensatz3, DatabaseLibrary.Base.IMultiRowLockerSupport, WindowsControlLibrary.Interfaces.IGeschäftspartner
	{
		/// <summary>
		/// Funktion
		/// </summary>
		public sbyte funtkion;
		
		/// <summary>
		/// AnschriftID
		/// </summary>
		private int anschriftID;

		/// <summary>
		/// Bankverbindungen
		/// </summary>
		private int bankverbindungenID;

		/// <summary>
		/// Bezeichnung
		/// </summary>
		private string bezeichnung;

		/// <summary>
		/// Buchungstext, der zuletzt erzeugt würde, wird in LtzUmsatz gesetzt
		/// </summary>
		public string BuchungsText;

		/// <summary>
		/// DatumLtzUmsatz
		/// </summary>
		public ZephirDate DatumLtzUmsatz;

		/// <summary>
		/// Die ID des Standardkunden, wird bei der Suche nach dem ersten/letzten Konto ausgeschlossen
		/// </summary>
		private const int DefaultKundenID = 1;

		/// <summary>
		/// Die ID des Standardlieferanten, wird bei der Suche nach dem ersten/letzten Konto ausgeschlossen
		/// </summary>
		private const int DefaultLieferantID = 2;

		/// <summary>
		/// Datenbankverbindung
		/// </summary>
		private DbConnection dbConn;

		/// <summary>
		/// KontoID
		/// </summary>
		private int kontoID;

		/// <summary>
		/// KontoNr
		/// </summary>
		private int kontoNr;

		/// <summary>
		/// KundenID
		/// </summary>
		private int kundenID;

		/// <summary>
		/// UmsatzKennzeichen
		/// </summary>
		public string umsatzKennzeichen;

		/// <summary>
		/// letzter Umsatz
		/// </summary>
		private decimal ltzUmsatz;

		/// <summary>
		/// Enthält Benutzerdaten
		/// </summary>
		private User user;

		/// <summary>
		/// WährungID
		/// </summary>
		private int währungID;

		/// <summary>
		/// ist das Konto ein Automatikkonto? ja/nein
		/// </summary>
		private bool automatikkonto;

		/// <summary>
		/// existiert das Konto? ja/nein
		/// </summary>
		private bool kontoexistiert;

		/// <summary>
		/// Sperrverwaltung des Datensatzes
		/// </summary>
		private DataRowLocker rowVersionInfo;

		/// <summary>
		/// speicher die Anschrift ab
		/// </summary>
		private Anschrift anschrift;

		/// <summary>
		/// Zahlungsbedingung
		/// </summary>
		private Zahlungsbedingung zahlungsBedingung;

		/// <summary>
		/// ZahlungsbedingungID
		/// </summary>
		private int zahlBedID;

		/// <summary>
		/// Steuerregelung
		/// </summary>
		private Steuerregelung steuerregelung;

		/// <summary>
		/// SteuerzahlerTyp
		/// </summary>
		private SteuerzahlerTyp steuerzahlerTyp;

		/// <summary>
		/// ZahlungsArt
		/// </summary>
		private ZahlungsArt zahlungsArt;

		/// <summary>
		/// Saldo aus den Umsätzen im vorletzten Jahr
		/// </summary>
		private decimal saldo2VorJahr;

		/// <summary>
		/// Soll-Umsätze des Kontos 2 Jahre vor dem aktuellen
		/// </summary>
		private decimal umsatzSoll2VorJahr;

		/// <summary>
		/// Haben-Umsätze des Kontos 2 Jahre vor dem aktuellen
		/// </summary>
		private decimal umsatzHaben2VorJahr;

		/// <summary>
		/// Umsätze von gesperrten FolgePerioden des Kontos
		/// </summary>
		private decimal umsatzHabenFolgePeriode;

		/// <summary>
		/// Umsätze der gesperrten FolgePerioden des Kontos
		/// </summary>
		private decimal umsatzSollFolgePeriode;

		/// <summary>
		/// alle Umsätze der Konto-Seite Haben blicher insgesamt
		/// </summary>
		private decimal umsatzHabenGesamt;

		/// <summary>
		/// Umsätze des letzten, noch nicht abgeschlossenen Monats im Vorjahr
		/// </summary>
		private decimal umsatzHabenLMVorJahr;

		/// <summary>
		/// Umsätze des Vorjahrs auf Haben
		/// </summary>
		private decimal umsatzHabenVorJahr;

		/// <summary>
		/// Umsätze des aktuellen Jahrs auf Haben
		/// </summary>
		private decimal umsatzHabenJahr;

		/// <summary>
		/// Umsätze auf Haben in der Aktuellen Periode
		/// </summary>
		private decimal umsatzHabenAktPeriode;

		/// <summary>
		/// Umsätze auf Haben in der Vorperiode
		/// </summary>
		private decimal umsatzHabenVorPeriode;

		/// <summary>
		/// alle Umsätze der Konto-Seite Soll bisher insgesamt
		/// </summary>
		private decimal umsatzSollGesamt;

		/// <summary>
		/// Umsätze des letzten, noch nicht abgeschlossenen Monats im Vorjahr
		/// </summary>
		private decimal umsatzSollLMVorJahr;

		/// <summary>
		/// Umsätze des Vorjahrs auf Soll
		/// </summary>
		private decimal umsatzSollVorJahr;

		/// <summary>
		/// Umsätze des aktuellen Jahrs auf Soll
		/// </summary>
		private decimal umsatzSollJahr;

		/// <summary>
		/// Umsätze auf Soll in der Aktuellen Periode
		/// </summary>
		private decimal umsatzSollAktPeriode;

		/// <summary>
		/// Umsätze auf Soll in der Vorperiode
		/// </summary>
		private decimal umsatzSollVorPeriode;

		/// <summary>
		/// Vortrag
		/// </summary>
		private decimal vortrag;

		/// <summary>
		/// Vortrag2VorJahr
		/// </summary>
		private decimal vortrag2VorJahr;

		/// <summary>
		/// Vortrag
		/// </summary>
		private decimal vortragVorJahr;

		/// <summary>
		/// QuellensteuerBefreiung auf Gewinn
		/// </summary>
		private bool qStGewinnBefreit;

		/// <summary>
		/// QuellensteuerBefreiung auf MwSt
		/// </summary>
		private bool qStMwStBefreit;

		/// <summary>
		/// QuellensteuerBefreiung auf GWSt
		/// </summary>
		private bool qStGwStBefreit;

		/// <summary>
		/// Kontoart
		/// </summary>
		private KontoArt kontoKennzeichen;

		/// <summary>
		/// MRL_PSK
		/// </summary>
		private MRL_Person_Sachkonto mrl_psk;

		/// <summary>
		/// FiBuParameter
		/// </summary>
		private FiBuParameter fibuParam;

		/// <summary>
		/// mrl_psk_selfcreated
		/// </summary>
		private bool mrl_psk_selfcreated = false;

		/// <summary>
		/// Die Bankverbindungen
		/// </summary>
		private Bankverbindungen bankverbindungen;

		/// <summary>
		/// <see cref="PersonKonto"/>
		/// </summary>
		public PersonKonto()
		{
			Kontoexistiert = false;
		} // PersonKonto

		/// <summary>
		/// <see cref="PersonKonto"/>
		/// </summary>
		/// <param name="KontoArt">KontoArt</param>
		public PersonKonto(KontoArt KontoArt)
		{
			user = User.Current;
			dbConn = user.Datenbankverbindung;

			// The personenkonto row is inserted as soon as the object is built, and its ID comes
			// from that insert. A lock handler for the new row follows.
			kontoID = dbConn.InsertValues_ID("personenkonto");
			kontoKennzeichen = KontoArt;

			rowVersionInfo = CreateRowVersionInfo();
			kontoexistiert = true;
		} // PersonKonto

		/// <summary>
		/// <see cref="PersonKonto"/>
		/// </summary>
		/// <param name="ID">ID</param>
		public PersonKonto(int ID)
		{
			user = User.Current;
			dbConn = user.Datenbankverbindung;
			kontoID = ID;

			// Throws if no matching kunden row exists.
			Load();
		} // PersonKonto

		/// <summary>
		/// die gespeicherte Anschrift
		/// </summary>
		public Anschrift Anschrift
		{
            get
            {
                // The address is loaded or created only once, then cached.
                if(anschrift == null)
                {
                    if(DatensatzToolkit.IsValidID(anschriftID))
                    {
                        anschrift = new Anschrift(anschriftID);
                    }
                    else
                    {
                        // Without a valid address ID a new address is created. If a customer is
                        // known, it is linked to that customer record.
                        anschrift = new Anschrift(true);

                        if(DatensatzToolkit.IsValidID(kundenID))
                        {
                            dbConn.EnableExceptions();
                            // A failed link is ignored. The new address is returned either way,
                            // but anschriftID is not changed here.
                            try { dbConn.UpdateValues("kunden", string.Format("KundenID={0}", kundenID), new DatabaseLibrary.Parameter("AnschriftID", anschrift.ID)); }
                            catch
                            {

                            }
                        } // if
                    } // if
                } // if

                return anschrift;
            } // get
		} // Anschrift

		/// <summary>
		/// Gibt <see cref="QStBefreiungsliste"/> zurück
		/// </summary>
		public List<bool> QStBefreiungsliste
		{
			get
			{
				// A new list is built on each call, in a fixed order: profit, VAT, then the third
				// exemption flag. Changing the returned list does not change the account.
				return new List<bool>
			       	{
			       		qStGewinnBefreit,
			       		qStMwStBefreit,
			       		qStGwStBefreit
			       	}
					;
			} // get
		} // QStBefreiungsliste

		/// <summary>
		/// Gibt <see cref="Steuerregelung"/> zurück
		/// </summary>
		public Steuerregelung Steuerregelung
		{
			get
			{
				return steuerregelung;
			} // get
			set
			{
				steuerregelung = value;
			} // set
		} // Steurregelung

		/// <summary>
		/// Gibt <see cref="SteuerzahlerTyp"/> zurück
		/// </summary>
		public SteuerzahlerTyp SteuerzahlerTyp
		{
			get
			{
				return steuerzahlerTyp;
			} // get
			set
			{
				steuerzahlerTyp = value;
			} // set
		} // SteuerzahlerTyp

		/// <summary>
		/// Gibt den Steuerschlüssel zurück
		/// </summary>
		public Steuerschlüssel.Steuerschlüssel Steuerschlüssel
		{
			get
			{
				// A person account always reports the null tax key, and setting one is not
				// supported.
				return FiBuParameter.NullSteuerschlüssel;
			} // get
			set
			{
				throw new NotSupportedException();
			} // set
		} // Steuerschlüssel

		/// <summary>
		/// Gibt <see cref="KontoFunktion"/> zurück
		/// </summary>
		public KontoFunktion Funktion
		{
			get
			{
				return KontoFunktion.Personkonto;
			} // get
		} // Funktion

		/// <summary>
		/// Gibt die <see cref="Zahlungsbedingung"/> zurück
		/// </summary>
		public Zahlungsbedingung Zahlungsbedingung
		{
			get
			{
				return zahlungsBedingung;
			} // get
			set
			{
				zahlungsBedingung = value;
			} // set
		} // ZahlungsBedingung

		/// <summary>
		/// Gibt die <see cref="ZahlungsArt"/> zurück
		/// </summary>
		public ZahlungsArt ZahlungsArt
		{
			get
			{
				return zahlungsArt;
			} // get
			set
			{
				zahlungsArt = value;
			} // set
		} // ZahlungsArt

		/// <summary>
		/// <see cref="KontoArt"/>
		/// </summary>
		public KontoArt KontoArt
		{
			get { return kontoKennzeichen; } // get
		} // KontoArt

		/// <summary>
		/// <see cref="FiBuParameter"/>
		/// </summary>
		public FiBuParameter FibuParam
		{
			get
			{
				// The parameters are fetched once and then cached for this object.
				return fibuParam ?? (fibuParam = FiBuParameter.GetFibuParameter());
			} // get
		} // FiBuParam

		/// <summary>
		/// Gibt <see cref="Bankverbindungen"/> zurück
		/// </summary>
		public Bankverbindungen Bankverbindungen
		{
			get
			{
                if(bankverbindungen == null)
                {
                    // The bank details are created once and then cached. They use the current user
                    // and the name as it is at first access.
                    bankverbindungen = new Bankverbindungen(User.Current, bankverbindungenID, Bezeichnung);
                }

				return bankverbindungen;
			} // get
		} // Bankverbindungen

		/// <summary>
		/// speichert ab, ob das Konto ein Automatikkonto ist.
		/// </summary>
		public bool Automatikkonto
		{
			get { return automatikkonto; } // get
			set { automatikkonto = value; } // set
		} // Automatikkonto

		/// <summary>
		/// gibt zurück, ob das Objekt im Bearbeitungs-Modus ist
		/// </summary>
		public bool Editiermodus
		{
			get
			{
				// Without the multi-row locker, the row locker decides. With it, edit mode
				// requires a locker to be present.
				if (!MRL_Base.MRLVerwenden)
				{
					return rowVersionInfo.Editiermodus;
				} // if

				return mrl_psk != null && mrl_psk.Editiermodus;
			} // get
		} // Editiermodus

		/// <summary>
		/// Gibt zurück, ob der Datensatz neu angelegt wird
		/// </summary>
		public bool IsNew
		{
			get { return false; } // get
		} // IsNew

		/// <summary>
		/// Gibt zurück, ob das Konto ein Saldenvortragskonto der Einrichtung ist
		/// </summary>
		public bool IstSaldenVortragskontoEinrichtung
		{
			get { return false; } // get
		} // IstSaldenvortragskontoEinrichtung

		/// <summary>
		/// gibt zurück, ob das Konto bebucht wurde
		/// </summary>
		public bool KontoBebucht
		{
			get
			{
				// Bookings are matched on the account number, not on the record ID, so changing
				// kontoNr changes the result.
				return dbConn.getScalar(string.Format("SELECT BuchungID FROM buchung WHERE KontoSoll={0} OR KontoHaben={1} LIMIT 1", kontoNr, kontoNr)) != null;
			} // get
		} // KontoBebucht

		/// <summary>
		/// speichert ab, ob das Konto existiert
		/// </summary>
		public bool Kontoexistiert
		{
			get { return kontoexistiert; } // get
			set { kontoexistiert = value; } // set
		} // Kontoexistiert

		/// <summary>
		/// gibt zurück, ob das Konto für KST-Rechnungen eingerichtet ist
		/// </summary>
		public bool KSTRechnung
		{
			get { return false; } // get
		} // KSTRechnung

		/// <summary>
		/// wird festgestellt ob das Konto geändert wurde
		/// </summary>
		public bool Modified
		{
			get { return false; } // get
		} // Modified

		/// <summary>
		/// wird vom DataRowLocker benutzt um zu erfahren, ob die Person den Datensatz noch ändern darf
		/// </summary>
		public bool RowLockerVersionChanged
		{
			get { return rowVersionInfo.VersionChanged; } // get
		} // RowLockerVersionChanged

		/// <summary>
		/// kontoabschlussübernahme des Kontos
		/// </summary>
		public bool Saldoübernahme
		{
			get { return true; } // get
		} // Abschlussübernahme

		/// <summary>
		/// gibt zurück, ob die Version des Kontos geändert wurde
		/// </summary>
		public bool VersionChanged
		{
			get { return rowVersionInfo.VersionChanged; } // get
		} // VersionGeändert

		/// <summary>
		/// gibt den Umsatz der letzten Buchung auf dem <see cref="PersonKonto"/> zurück
		/// </summary>
		public decimal LtzUmsatz
		{
			get
			{
				// The latest booking is the one with the newest document date. Among bookings on
				// the same date, the higher BuchungvorgangID wins.
				object hid = dbConn.gettext("SELECT BuchungvorgangID FROM buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID WHERE bv.Konto=" + kontoNr + " ORDER BY b.dateBelegDatum DESC,bv.BuchungvorgangID DESC LIMIT 1");
				if (hid != null)
				{
					using (IDataReaderEx reader =
						dbConn.getResultReaderEx("SELECT bv.fpumsatzsoll,bv.fpumsatzhaben,bu.dateBelegDatum,bu.aBuchungtext FROM buchungsvorgang bv, buchung bu WHERE bv.BuchungID=bu.BuchungID AND bv.buchungvorgangID=" + hid))
					{
						if (!reader.Read())
						{
							ltzUmsatz = 0;
						}

						// As a side effect, BuchungsText and DatumLtzUmsatz are set from the same
						// booking as the returned amount.
						BuchungsText = reader.GetString("aBuchungtext");
						DatumLtzUmsatz = reader.GetZephirDate("dateBelegDatum");
						// Haben minus Soll, so a Haben booking gives a positive value.
						ltzUmsatz = reader.GetDecimal("fpUmsatzhaben") - reader.GetDecimal("fpUmsatzsoll");
					} // using
				}
				else
				{
					// An account without bookings yields 0, and BuchungsText and DatumLtzUmsatz
					// keep their previous values.
					ltzUmsatz = 0;
				} // if
				return ltzUmsatz;
			} // get
		} // LtzUmsatz

		/// <summary>
		/// gibt den Saldo durch offene Posten des <see cref="PersonKonto"/> zurück
		/// </summary>
		public decimal OffenePosten
		{
			get
			{
				// Only open items with eStatus other than 0 count, summed as Haben minus Soll
				// remainders for this customer.
				return Convert.ToDecimal(dbConn.getScalar("SELECT SUM(fpRestbetragHaben-fpRestbetragSoll) FROM offene_posten WHERE eStatus<>0"
													   	+ string.Format(" AND KundenID={0}", kundenID)));
			} // get
		} // OffenePosten

		/// <summary>
		/// Gibt Saldo2VorJahr zurück; speichert Saldo2VorJahr.<br></br>
		/// Saldo aus den Umsätzen im vorletzten Jahr
		/// </summary>
		public decimal Saldo2VorJahr
		{
			get { return saldo2VorJahr; } // get
			set { saldo2VorJahr = value; } // set
		} // Saldo2VorJahr

		/// <summary>
		/// gibt den Saldo des aktuellen Umsatzes des Kontos in der aktuellen Periode zurück
		/// </summary>
		public decimal SaldoAktPeriode
		{
			// Removes the bookings of locked following periods from the current balance. Example:
			// SaldoAktuell 350, Folge Haben 40 and Folge Soll 10 give 350 - 30 = 320.
			get { return SaldoAktuell - (umsatzHabenFolgePeriode - umsatzSollFolgePeriode); } // get
		} // SaldoAktPeriode

		/// <summary>
		/// gibt den Saldo des aktuellen Umsatzes des Kontos (Vortrag + UmsHaben-UmsSoll) zurück
		/// </summary>
		public decimal SaldoAktuell
		{
			// A positive balance means Haben exceeds Soll. Example: Vortrag 100, HabenJahr 300 and
			// SollJahr 50 give 350.
			get { return Vortrag + (umsatzHabenJahr - umsatzSollJahr); } // get
		} // SaldoAktuell

		/// <summary>
		/// gibt den Saldo des aktuellen Umsatzes des Kontos (Vortrag + UmsHaben-UmsSoll) im Vorjahr zurück
		/// </summary>
		public decimal SaldoVorJahr
		{
			// Uses the same sign rule as SaldoAktuell, applied to the prior-year fields.
			get { return VortragVorJahr + (umsatzHabenVorJahr - UmsatzSollVorJahr); } // get
		} // SaldoVorJahr

		/// <summary>
		/// Gibt UmsatzHaben2VorJahr zurück; speichert UmsatzHaben2VorJahr.<br></br>
		/// Haben-Umsätze des Kontos 2Jahre vor dem aktuellen
		/// </summary>
		public decimal UmsatzHaben2VorJahr
		{
			get { return umsatzHaben2VorJahr; }
			set { umsatzHaben2VorJahr = value; } // set
		} // UmsatzHaben2VorJahr

		/// <summary>
		/// Gibt UmsatzHabenAktPeriode zurück; speichert UmsatzHabenAktPeriode.<br></br>
		/// Umsätze auf Haben in der Aktuellen Periode
		/// </summary>
		public decimal UmsatzHabenAktPeriode
		{
			get { return umsatzHabenAktPeriode; } // get
			set { umsatzHabenAktPeriode = value; } // set
		} // UmsatzHabenAktPeriode

		/// <summary>
		/// Gibt UmsatzHabenFolgePeriode zurück; speichert UmsatzHabenFolgePeriode.<br></br>
		/// Umsätze von gesperrten FolgePerioden des Kontos
		/// </summary>
		public decimal UmsatzHabenFolgePeriode
		{
			get { return umsatzHabenFolgePeriode; } // get
			set { umsatzHabenFolgePeriode = value; } // set
		} // UmsatzHabenFolgePeriode

		/// <summary>
		/// Gibt UmsatzHabenGesamt zurück; speichert UmsatzHabenGesamt.<br></br>
		/// alle Umsätze der Konto-Seite Haben blicher insgesamt
		/// </summary>
		public decimal UmsatzHabenGesamt
		{
			get { return umsatzHabenGesamt; } // get
			set { umsatzHabenGesamt = value; } // set
		} // UmsatzHabenGesamt

		/// <summary>
		/// Gibt UmsatzHabenJahr zurück; speichert UmsatzHabenJahr.<br></br>
		/// Umsätze des aktuellen Jahrs auf Haben
		/// </summary>
		public decimal UmsatzHabenJahr
		{
			get { return umsatzHabenJahr; } // get
			set { umsatzHabenJahr = value; } // set
		} // UmsatzHabenJahr

		/// <summary>
		/// Gibt UmsatzHabenLMVorJahr zurück; speichert UmsatzHabenLMVorJahr.<br></br>
		/// Umsätze des letzten, noch nicht abgeschlossenen Monats im Vorjahr
		/// </summary>
		public decimal UmsatzHabenLMVorJahr
		{
			get { return umsatzHabenLMVorJahr; } // get
			set { umsatzHabenLMVorJahr = value; } // set
		} // UmsatzHabenLMVorJahr

		/// <summary>
		/// Gibt UmsatzHabenVorJahr zurück; speichert UmsatzHabenVorJahr.<br></br>
		/// Umsätze des Vorjahrs auf Haben
		/// </summary>
		public decimal UmsatzHabenVorJahr
		{
			get { return umsatzHabenVorJahr; } // get
			set { umsatzHabenVorJahr = value; } // set
		} // UmsatzHabenVorJahr

		/// <summary>
		/// Gibt UmsatzHabenVorPeriode zurück; speichert UmsatzHabenVorPeriode.<br></br>
		/// Umsätze auf Haben in der Vorperiode
		/// </summary>
		public decimal UmsatzHabenVorPeriode
		{
			get { return umsatzHabenVorPeriode; } // get
			set { umsatzHabenVorPeriode = value; } // set
		} // UmsatzHabenVorPeriode

		/// <summary>
		/// Gibt UmsatzSoll2VorJahr zurück; speichert UmsatzSoll2VorJahr.<br></br>
		/// Soll-Umsätze des Kontos 2 Jahre vor dem aktuellen
		/// </summary>
		public decimal UmsatzSoll2VorJahr
		{
			get { return umsatzSoll2VorJahr; } // get
			set { umsatzSoll2VorJahr = value; } // set
		} // UmsatzSoll2VorJahr

		/// <summary>
		/// Gibt UmsatzSollAktPeriode zurück; speichert UmsatzSollAktPeriode.<br></br>
		/// Umsätze auf Soll in der Aktuellen Periode
		/// </summary>
		public decimal UmsatzSollAktPeriode
		{
			get { return umsatzSollAktPeriode; } // get
			set { umsatzSollAktPeriode = value; } // set
		} // UmsatzSollAktPeriode

		/// <summary>
		/// Gibt UmsatzSollFolgePeriode zurück; speichert UmsatzSollFolgePeriode.<br></br>
		/// Umsätze der gesperrten FolgePerioden des Kontos
		/// </summary>
		public decimal UmsatzSollFolgePeriode
		{
			get { return umsatzSollFolgePeriode; } // get
			set { umsatzSollFolgePeriode = value; } // set
		} // UmsatzSollFolgePeriode

		/// <summary>
		/// Gibt UmsatzSollGesamt zurück; speichert UmsatzSollGesamt.<br></br>
		/// alle Umsätze der Konto-Seite Soll bisher insgesamt
		/// </summary>
		public decimal UmsatzSollGesamt
		{
			get { return umsatzSollGesamt; } // get
			set { umsatzSollGesamt = value; } // set
		} // UmsatzSollGesamt

		/// <summary>
		/// Gibt UmsatzSollJahr zurück; speichert UmsatzSollJahr.<br></br>
		/// Umsätze des aktuellen Jahrs auf Soll
		/// </summary>
		public decimal UmsatzSollJahr
		{
			get { return umsatzSollJahr; } // get
			set { umsatzSollJahr = value; } // set
		} // UmsatzSollJahr

		/// <summary>
		/// Gibt UmsatzSollLMVorJahr zurück; speichert UmsatzSollLMVorJahr.<br></br>
		/// Umsätze des letzten, noch nicht abgeschlossenen Monats im Vorjahr
		/// </summary>
		public decimal UmsatzSollLMVorJahr
		{
			get { return umsatzSollLMVorJahr; } // get
			set { umsatzSollLMVorJahr = value; } // set
		} // UmsatzSollLMVorJahr

		/// <summary>
		/// Gibt UmsatzSollVorJahr zurück; speichert UmsatzSollVorJahr.<br></br>
		/// Umsätze des Vorjahrs auf Soll
		/// </summary>
		public decimal UmsatzSollVorJahr
		{
			get { return umsatzSollVorJahr; } // get
			set { umsatzSollVorJahr = value; } // set
		} // UmsatzSollVorJahr

		/// <summary>
		/// Gibt UmsatzSollVorPeriode zurück; speichert UmsatzSollVorPeriode.<br></br>
		/// Umsätze auf Soll in der Vorperiode
		/// </summary>
		public decimal UmsatzSollVorPeriode
		{
			get { return umsatzSollVorPeriode; } // get
			set { umsatzSollVorPeriode = value; } // set
		} // UmsatzSollVorPeriode

		/// <summary>
		/// Gibt Vortrag zurück; speichert Vortrag.
		/// </summary>
		public decimal Vortrag
		{
			get { return vortrag; } // get
			set { vortrag = value; } // set
		} // Vortrag

		/// <summary>
		/// Gibt Vortrag2VorJahr zurück; speichert Vortrag2VorJahr.
		/// </summary>
		public decimal Vortrag2VorJahr
		{
			get { return vortrag2VorJahr; } // get
			set { vortrag2VorJahr = value; } // set
		} // Vortrag2VorJahr

		/// <summary>
		/// Gibt VortragVorJahr zurück; speichert VortragVorJahr.
		/// </summary>
		public decimal VortragVorJahr
		{
			get { return vortragVorJahr; } // get
			set { vortragVorJahr = value; } // set
		} // VortragVorJahr

		/// <summary>
		/// gibt AnschriftID zurück
		/// </summary>
		public int AnschriftID
		{
			get { return anschriftID; } // get
		} // AnschriftID

		/// <summary>
		/// gibt die ID des Kontos zurück
		/// </summary>
		public int ID
		{
			get { return kontoID; } // get
		} // ID
		#region IKontoInterface Member

		/// <summary>
		/// Gibt KontoNr zurück; speichert KontoNr.<br></br>
		/// die Nummer
		/// </summary>
		public int KontoNr
		{
			get { return kontoNr; } // get
			set { kontoNr = value; } // set
		} // KontoNr

		/// <summary>
		/// gibt die KundenID zurück
		/// </summary>
		public int KundenID
		{
			get
			{
				return kundenID;
			} // get
		} // KundenID

		/// <summary>
		/// Gibt 0 zurück
		/// </summary>
		public int SKRNummer
		{
			get
			{
				return 0;
			} // get
		} // SKRNummer

		/// <summary>
		/// gibt die WährungsID des persönlichen Kontos zurück
		/// </summary>
		public int WährungID
		{
			get { return währungID; } // get
		} // WährungID

		/// <summary>
		/// gibt die Bezeichnung zurück; speichert die Bezeichnung
		/// </summary>
		public string Bezeichnung
		{
			get { return bezeichnung; } // get
			set { bezeichnung = value; } // set
		} // Bezeichnung

		/// <summary>
		/// gibt die Anzahl der Buchungen aus dem angegebenen Jahr außer Saldenvortrag
		/// </summary>
		/// <returns></returns>
		public int AnzahlNichtVortragsbuchungenAktjahr(GeschaeftsJahr AktJahr)
		{
			int anzahl = 0;

			if (!IstSaldenVortragskontoEinrichtung)
			{
				// The count covers distinct bookings whose period ID lies between the first and
				// last period of the year, counting both the account and counter-account side.
				// Carry-forward bookings are excluded.
				anzahl = Convert.ToInt32(dbConn.getScalar
				                         	("SELECT COUNT(DISTINCT b.BuchungID) FROM buchung b JOIN buchungsvorgang bv ON bv.BuchungID=b.BuchungID"
				                         	 + string.Format(" WHERE (bv.KontoID={0} OR bv.GegenkontoID={1})", kontoID, kontoID)
				                         	 + string.Format(" AND b.eHerkunft<>{0} AND b.PeriodeID>={1}",
				                         	                 (int) Herkunft.Bo, AktJahr.ErstePeriodeID)
				                         	+ string.Format(" AND b.PeriodeID<={0} LIMIT 1", AktJahr.LetztePeriodeID)));
			} // if

			return anzahl;
		} // AnzahlNichtVortragsbuchungenAktjahr

		#endregion

		/// <summary>
		/// erstellt ein rowVersionInfo objekt
		/// </summary>
		/// <returns>rowVersionInfo</returns>
		private DataRowLocker CreateRowVersionInfo()
		{
			return new DataRowLocker(user, "personenkonto", "PersonenkontoID", ID);
		} // CreateRowVersionInfo

		/// <summary>
		/// erstellt ein rowVersionInfo objekt
		/// </summary>
		/// <param name="VersionHash">VersionHash</param>
		/// <returns>rowVersionInfo</returns>
		private DataRowLocker CreateRowVersionInfo(ulong VersionHash)
		{
			return new DataRowLocker(user, "personenkonto", "PersonenkontoID", ID, VersionHash);
		} // CreateRowVersionInfo

		/// <summary>
		/// löscht das aktuelle Konto, falls es noch nicht bebucht wurde.
		/// </summary>
		public void Delete()
		{
			try
			{
				QueryEditmode();

				// Deleting requires the lock. An account with any booking is refused, and the lock
				// is still released in finally.
				if (KontoBebucht)
				{
					throw new ApplicationException(Sprachtools.Translate("Das Konto darf nicht gelöscht werden."));
				} // if

				dbConn.nonquery(string.Format("DELETE FROM personenkonto WHERE PersonenkontoID={0}", kontoID));
			}
			catch
			{
				throw;
			} // try
			finally
			{
				LeaveEditmode();
			} // finally
		} // Delete

		/// <summary>
		/// gibt den MultiRowLocker zurück
		/// </summary>
		/// <returns>MRL</returns>
		public IMultiRowLocker GetMultiRowLocker()
		{
			return mrl_psk;
		} // GetMultiRowLocker

		/// <summary>
		/// entsperrt den Bearbeitungsmodus des Kontos
		/// </summary>
		public void LeaveEditmode()
		{
			// Only a locker this object created itself is released here. A locker set from outside
			// stays in edit mode for its owner.
			if (MRL_Base.MRLVerwenden)
			{
				if (mrl_psk_selfcreated == false || !mrl_psk.Editiermodus)
				{
					return;
				} // if

				mrl_psk.LeaveEditMode();
				rowVersionInfo.SetTempEditiermodus(false);
			}
			else
			{
				rowVersionInfo.LeaveEditmode();
			} // if
		} // LeaveEditmode

		/// <summary>
		/// lädt das Konto
		/// </summary>
		private void Load()
		{
			// The account exists only together with a kunden row whose KontoID points to it.
			using (IDataReaderEx reader =
				dbConn.getResultReaderEx
					("SELECT pk.*,k.eTyp AS Typ,kundenID,k.Nummer AS Nummer,k.WaehrungID,k.ZBedID AS ZahlbedID,k.eZahlungsart AS Zahlungsart,CONCAT(k.aFirm1,' ',k.aFirm2) AS Bezeichnung,pk.VersionHash,k.eSteuerregelung,k.eSteuerzahlerTyp,k.bQStGewinnBefreit,k.bQStMwStBefreit,k.bQStGwStBefreit,k.AnschriftID, k.BankverbindungenID "
					 + " FROM personenkonto pk JOIN kunden k ON pk.PersonenKontoID=k.KontoID" + " WHERE k.KontoID=" + kontoID))
			{
				if (!reader.Read())
				{
					// Kontoexistiert is cleared before the throw, so callers that catch the
					// exception can check it.
					Kontoexistiert = false;

					throw new ApplicationException(Sprachtools.Translate("Das Konto wurde nicht gefunden"));
				} // if

				Kontoexistiert = true;
				kontoNr = reader.GetInt32("Nummer");
				kundenID = reader.GetInt32("kundenID");
				währungID = reader.GetNullsafeInt("waehrungID", 0);
				Bezeichnung = reader.GetString("Bezeichnung");

				// Any partner type other than Kunde is treated as Lieferant.
				kontoKennzeichen = GeschäftspartnerTyp.GetByID(reader.GetInt32("Typ")) == GeschäftspartnerTyp.Kunde
				                   	? KontoArt.Kunde
				                   	: KontoArt.Lieferant;

				bankverbindungenID = reader.GetNullsafeInt("BankverbindungenID", 0);

				anschriftID = reader.GetNullsafeInt("AnschriftID", 0);

				steuerregelung = Steuerregelung.GetByID(reader.GetNullsafeInt("eSteuerregelung", 0));
				steuerzahlerTyp = SteuerzahlerTyp.GetByID(reader.GetNullsafeInt("eSteuerzahlerTyp", 0));

				qStGewinnBefreit = reader.GetBoolean("bQStGewinnBefreit");
				qStMwStBefreit = reader.GetBoolean("bQStMwStBefreit");
				qStGwStBefreit = reader.GetBoolean("bQStGwStBefreit");

				umsatzHabenAktPeriode = reader.GetDecimal("fpUmsatzHabenAktPeriode");
				umsatzSollAktPeriode = reader.GetDecimal("fpUmsatzSollAktPeriode");
				umsatzSollJahr = reader.GetDecimal("fpUmsatzSollJahr");
				umsatzHabenJahr = reader.GetDecimal("fpUmsatzHabenJahr");
				umsatzSollVorJahr = reader.GetDecimal("fpUmsatzSollVorJahr");
				umsatzHabenVorJahr = reader.GetDecimal("fpUmsatzHabenVorJahr");

				umsatzSoll2VorJahr = reader.GetDecimal("fpUmsatzSoll2VorJahr");
				umsatzHaben2VorJahr = reader.GetDecimal("fpUmsatzHaben2VorJahr");
				umsatzSollVorPeriode = reader.GetDecimal("fpUmsatzSollVorperiode");
				umsatzHabenVorPeriode = reader.GetDecimal("fpUmsatzHabenVorperiode");
				umsatzSollFolgePeriode = reader.GetDecimal("fpUmsatzSollFolgePeriode");
				umsatzHabenFolgePeriode = reader.GetDecimal("fpUmsatzHabenFolgeperiode");
				umsatzSollLMVorJahr = reader.GetDecimal("fpUmsatzSollLMVorJahr");
				umsatzHabenLMVorJahr = reader.GetDecimal("fpUmsatzHabenLMVorJahr");
				umsatzSollGesamt = reader.GetDecimal("fpUmsatzSollGesamt");
				umsatzHabenGesamt = reader.GetDecimal("fpUmsatzHabenGesamt");
				saldo2VorJahr = reader.GetDecimal("fpSaldo2VorJahr");
				vortrag = reader.GetDecimal("fpVortrag");
				vortragVorJahr = reader.GetDecimal("fpVortragVorjahr");
				vortrag2VorJahr = reader.GetDecimal("fpVortrag2Vorjahr");

				zahlungsArt = ZahlungsArt.GetByID(reader.GetInt32("Zahlungsart"));

				zahlBedID = reader.GetNullsafeInt("ZahlbedID", 0);
				// The stored VersionHash is the starting version for later conflict checks.
				rowVersionInfo = CreateRowVersionInfo((ulong) reader.GetInt64("VersionHash")); // rowversion
			} // using

			// A payment term ID of 0 means no payment term.
			Zahlungsbedingung = zahlBedID != 0 ? new Zahlungsbedingung(user, zahlBedID) : null;
		} // Load

		/// <summary>
		/// bearbeitet das Konto
		/// </summary>
		public bool QueryEditmode()
		{
			// With the multi-row locker, the object creates its own locker holding only this
			// record, unless one was set through SetMultiRowLocker first.
			if (MRL_Base.MRLVerwenden)
			{
				if (mrl_psk == null)
				{
					mrl_psk_selfcreated = true;
					mrl_psk = new MRL_Person_Sachkonto(user);

					var datensaetzeADD = new Dictionary<int, ILockableDatensatz3>();
					datensaetzeADD.Add(ID, this);

					mrl_psk.Init(datensaetzeADD, null);
				} // if

				// A locker set from outside makes this return false without locking. Locking is
				// then left to whoever owns that locker.
				return mrl_psk_selfcreated && mrl_psk.QueryEditMode();
			} // if

			return TryQueryEditmode();
		} // QueryEditmode

		/// <summary>
		/// wendet den Bearbeitungsmodus für das Personenkonto an
		/// </summary>
		private bool QueryEditmodeOrg()
		{
			try
			{
				// After the lock is acquired the record is reloaded. Totals then change from the
				// latest stored version rather than from values read before locking.
				if (rowVersionInfo.QueryEditmode())
				{
					Load();

					return true;
				} // if

				return false;
			}
			catch (EditmodeFailedException ex)
			{
				// Turns the lock refusal into a message that names the record and the user holding
				// the lock.
				throw new ApplicationException(Sprachtools.Translate(
					"Das Personenkonto Nr.{0} kann nicht bearbeitet werden, da es bereits von {1} bearbeitet wird.",
					kontoNr, ex.User.VollName), ex);
			} // try
		} // QueryEditmodeOrg

		/// <summary>
		/// setzt modifed und changed zurück
		/// </summary>
		public void Discard()
		{
		} // Discard

		/// <summary>
		/// läd den datensatz neu
		/// </summary>
		public void Reload()
		{
			Load();
		} // Reload

		/// <summary>
		/// bucht den Saldenvortrag auf das Personenkonto
		/// </summary>
		public void SaldenvortragBuchen(decimal Betrag, KontoSeite KontoSeite, BuchungPeriode BuchPeriode)
		{
			try
			{
				QueryEditmode();

				// The year difference picks the carry-forward: 0 changes Vortrag, 1 VortragVorJahr
				// and 2 Vortrag2VorJahr. Any other difference changes nothing, but Save still
				// runs.
				int differenz = GeschaeftsJahr.DifferenzZwischenZweiJahren(FiBuParameter.GetFibuParameter().Jahr, BuchPeriode.Geschäftsjahr);

				if (differenz == 0)
				{
					// Soll lowers the carry-forward and Haben raises it, matching the sign of the
					// balances.
					if (KontoSeite == KontoSeite.Soll)
					{
						Vortrag -= Betrag;
					}
					else
					{
						Vortrag += Betrag;
					} // if
				}
				else if (differenz == 1)
				{
					if (KontoSeite == KontoSeite.Soll)
					{
						VortragVorJahr -= Betrag;
					}
					else
					{
						VortragVorJahr += Betrag;
					} // if
				}
				else if (differenz == 2)
				{
					if (KontoSeite == KontoSeite.Soll)
					{
						Vortrag2VorJahr -= Betrag;
					}
					else
					{
						Vortrag2VorJahr += Betrag;
					} // if
				} // if

				Save();
			}
			catch
			{
				throw;
			} // try
			finally
			{
				LeaveEditmode();
			} // finally
		} // SaldenvortragBuchen

		/// <summary>
		/// entbucht einen Saldenvortrag
		/// </summary>
		public void SaldenvortragLöschen(decimal Betrag, KontoSeite KontoSeite, BuchungPeriode BuchPeriode)
		{
			SaldenvortragLöschen(Betrag, KontoSeite, BuchPeriode, false);
		} // SaldenVortragLöschen

		/// <summary>
		/// bucht einen Vortrag wieder raus
		/// </summary>
		public void SaldenvortragLöschen(decimal Betrag, KontoSeite KontoSeite, BuchungPeriode BuchPeriode,
			bool RowLockerIstSchonAktiv)
		{
			try
			{
				// When the caller already holds the lock, it is neither taken nor released here.
				if (RowLockerIstSchonAktiv == false)
				{
					QueryEditmode();
				} // if

				int differenz = GeschaeftsJahr.DifferenzZwischenZweiJahren(FiBuParameter.GetFibuParameter().Jahr, BuchPeriode.Geschäftsjahr);

				if (differenz == 0)
				{
					// This is the exact opposite of SaldenvortragBuchen for the same year
					// difference and side.
					if (KontoSeite == KontoSeite.Soll)
					{
						Vortrag += Betrag;
					}
					else
					{
						Vortrag -= Betrag;
					} // if
				}
				else if (differenz == 1)
				{
					if (KontoSeite == KontoSeite.Soll)
					{
						VortragVorJahr += Betrag;
					}
					else
					{
						VortragVorJahr -= Betrag;
					} // if
				}
				else if (differenz == 2)
				{
					if (KontoSeite == KontoSeite.Soll)
					{
						Vortrag2VorJahr += Betrag;
					}
					else
					{
						Vortrag2VorJahr -= Betrag;
					} // if
				} // if

				Save();

				if (RowLockerIstSchonAktiv == false)
				{
					LeaveEditmode();
				} // if
			}
			catch
			{
				throw;
			} // try
			finally
			{
				if (RowLockerIstSchonAktiv == false)
				{
					LeaveEditmode();
				} // if
			} // finally
		} // SaldenvortragLöschenAufKontoanfrage

		/// <summary>
		/// speichert das Konto in der Datenbank
		/// </summary>
		public void Save()
		{
			// Only the totals and carry-forwards are written. Customer data such as the name,
			// address or tax settings are never stored through this method.
			dbConn.UpdateValues("personenkonto", "PersonenkontoID = " + kontoID,
				new Parameter("fpUmsatzSollAktPeriode", UmsatzSollAktPeriode),
				new Parameter("fpUmsatzHabenAktPeriode", UmsatzHabenAktPeriode),
				new Parameter("fpUmsatzSollFolgePeriode", UmsatzSollFolgePeriode),
				new Parameter("fpUmsatzHabenFolgePeriode", UmsatzHabenFolgePeriode),
				new Parameter("fpUmsatzSollVorperiode", UmsatzSollVorPeriode),
				new Parameter("fpUmsatzHabenVorperiode", UmsatzHabenVorPeriode),
				new Parameter("fpUmsatzSollLMVorjahr", UmsatzSollLMVorJahr),
				new Parameter("fpUmsatzHabenLMVorjahr", UmsatzHabenLMVorJahr),
				new Parameter("fpUmsatzSollJahr", UmsatzSollJahr),
				new Parameter("fpUmsatzHabenJahr", UmsatzHabenJahr),
				new Parameter("fpUmsatzSollVorJahr", UmsatzSollVorJahr),
				new Parameter("fpUmsatzHabenVorJahr", UmsatzHabenVorJahr),
				new Parameter("fpUmsatzSoll2VorJahr", UmsatzSoll2VorJahr),
				new Parameter("fpUmsatzHaben2VorJahr", UmsatzHaben2VorJahr),
				new Parameter("fpUmsatzSollGesamt", UmsatzSollGesamt),
				new Parameter("fpUmsatzHabenGesamt", UmsatzHabenGesamt),
				new Parameter("fpVortrag", Vortrag), new Parameter("fpVortragVorJahr", VortragVorJahr),
				new Parameter("fpVortrag2VorJahr", Vortrag2VorJahr), new Parameter("fpSaldo2VorJahr", Saldo2VorJahr));
                
            // Records the change in the row version so that other editors see it.
            rowVersionInfo.Modify();
		} // Save

		/// <summary>
		/// speichert den Datensatz, setzt modified und changed zurück
		/// </summary>
		public void Save_and_LeaveEditmode()
		{
			Save();

			// With the multi-row locker the version was already updated by Save. Only the lock is
			// released here.
			if (MRL_Base.MRLVerwenden)
			{
				LeaveEditmode();
			}
			else
			{
				rowVersionInfo.Modify_and_LeaveEditmode();
			} // if
		} // Save_and_LeaveEditmode

		/// <summary>
		/// setzt modified and changed
		/// </summary>
		public void SetModified()
		{
		} // SetModified

		/// <summary>
		/// definiert das Objket eines <see cref="MRL_Person_Sachkonto"/>
		/// </summary>
		/// <param name="MRL">der MRL</param>
		public void SetMultiRowLocker(IMultiRowLocker MRL)
		{
			mrl_psk = MRL as MRL_Person_Sachkonto;
		} // SetMultiRowLocker

		/// <summary>
		/// setzt Edittiermodus / imets den Datensatz herunter
		/// </summary>
		/// <param name="Value">Edittiermodus: ja/nein</param>
		public void SetTempEditiermodus(bool Value)
		{
			rowVersionInfo.SetTempEditiermodus(Value);
		} // SetTempEditiermodus

		/// <summary>
		/// setzt Edittiermodus / imets den Datensatz herunter
		/// </summary>
		/// <param name="Value">Edittiermodus: ja/nein</param>
		/// <param name="Version">Version</param>
		public void SetTempEditiermodus(bool Value, int Version)
		{
			rowVersionInfo.SetTempEditiermodus(Value, Version);
		} // SetTempEditiermodus

		/// <summary>
		/// bucht den Umsatz im <see cref="PersonKonto"/>
		/// </summary>
		public void UmsatzBuchen(decimal Betrag, KontoSeite KontoSeite, BuchungPeriode BuchPeriode)
		{
			// A zero amount returns before any lock is taken or anything is saved.
			if (Betrag == 0)
			{
				return;
			} // if

			// A locked period only produces a message. The amount is still booked below.
			if (BuchPeriode.Gesperrt)
			{
				Kostenstelle.Kostenstelle.MeldungUmsätzeAusgeben(
					Sprachtools.Translate(
						"Die Buchungsperiode ({0}.{1}) ist bereits abgeschlossen.\r\n(#1#, Betrag: {2}, Kontoseite {3})",
						BuchPeriode.Monat, BuchPeriode.Jahr, Betrag, KontoSeite.Bezeichnung));
			} // if

			bool editiermodusAktiv = false;
			try
			{
				TryQueryEditmode();
				editiermodusAktiv = true;

				// The branches are tested in order and the first match wins. PeriodeStatus is
				// tested before Jahresabschluss, and Jahresabschluss before JahrTyp. A period that
				// is both Aktuell and of a year type is therefore booked only through its
				// PeriodeStatus.
				if (KontoSeite == KontoSeite.Soll)
				{
					if (BuchPeriode.PeriodeStatus == BPStatus.Aktuell)
					{
						UmsatzSollAktPeriode += Betrag;
						UmsatzSollJahr += Betrag;
					}
					else if (BuchPeriode.PeriodeStatus == BPStatus.Folgeperiode)
					{
						UmsatzSollFolgePeriode += Betrag;
						UmsatzSollJahr += Betrag;
					}
					else if (BuchPeriode.PeriodeStatus == BPStatus.Vorperiode)
					{
						UmsatzSollVorPeriode += Betrag;
						UmsatzSollJahr += Betrag;
					}
					else if (BuchPeriode.PeriodeStatus == BPStatus.LtzMonVorjahr)
					{
						UmsatzSollLMVorJahr += Betrag;
						UmsatzSollVorJahr += Betrag;
					}
					else if (BuchPeriode.Jahresabschluss == Jahresabschluss.Vorläufig)
					{
						UmsatzSollVorJahr += Betrag;

						// For a provisionally closed year, December also counts as the last month
						// of the prior year. This keeps LMVorJahr consistent with what
						// VorlJahresAbschluss copied into it.
						if (BuchPeriode.Monat == 12)
						{
							UmsatzSollLMVorJahr += Betrag;
						} // if
					}
					else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorjahr.ID)
					{
						UmsatzSollVorJahr += Betrag;

						if (BuchPeriode.Monat == 12)
						{
							UmsatzSollLMVorJahr += Betrag;
						} // if
					}
					else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorvorjahr.ID)
					{
						// Saldo2VorJahr is a stored balance, not derived from the totals, so it
						// has to follow every booking two years back. Soll lowers it and Haben
						// raises it, with the same sign as in SaldoAktuell.
						UmsatzSoll2VorJahr += Betrag;
						Saldo2VorJahr -= Betrag;
					}
					else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Aktuell.ID)
					{
						UmsatzSollJahr += Betrag;
					} // if

					// The running total for the side is changed on every path, including a period
					// that matches no branch.
					UmsatzSollGesamt += Betrag;
				}
				else
				{
					if (BuchPeriode.PeriodeStatus == BPStatus.Aktuell)
					{
						UmsatzHabenAktPeriode += Betrag;
						UmsatzHabenJahr += Betrag;
					}
					else if (BuchPeriode.PeriodeStatus == BPStatus.Folgeperiode)
					{
						UmsatzHabenFolgePeriode += Betrag;
						UmsatzHabenJahr += Betrag;
					}
					else if (BuchPeriode.PeriodeStatus == BPStatus.Vorperiode)
					{
						UmsatzHabenVorPeriode += Betrag;
						UmsatzHabenJahr += Betrag;
					}
					else if (BuchPeriode.PeriodeStatus == BPStatus.LtzMonVorjahr)
					{
						UmsatzHabenLMVorJahr += Betrag;
						UmsatzHabenVorJahr += Betrag;
					}
					else if (BuchPeriode.Jahresabschluss == Jahresabschluss.Vorläufig)
					{
						UmsatzHabenVorJahr += Betrag;

						if (BuchPeriode.Monat == 12)
						{
							UmsatzHabenLMVorJahr += Betrag;
						} // if
					}
					else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorjahr.ID)
					{
						UmsatzHabenVorJahr += Betrag;

						if (BuchPeriode.Monat == 12)
						{
							UmsatzHabenLMVorJahr += Betrag;
						} // if
					}
					else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorvorjahr.ID)
					{
						UmsatzHaben2VorJahr += Betrag;
						Saldo2VorJahr += Betrag;
					}
					else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Aktuell.ID)
					{
						UmsatzHabenJahr += Betrag;
					} // if

					UmsatzHabenGesamt += Betrag;
				} // if
			}
			catch
			{
				throw;
			} // try
			finally
			{
				// Runs in finally, so once the lock is held the totals are saved and the lock
				// released even when a step above throws.
				if (editiermodusAktiv)
				{
					Save_and_LeaveEditmode();
				} // if
			} // finally
		} // UmsatzBuchen

		/// <summary>
		/// löscht einen umsatz raus
		/// </summary>
		public void UmsatzLöschen(decimal Betrag, KontoSeite KontoSeite, BuchungPeriode BuchPeriode)
		{
			// Unlike UmsatzBuchen there is no early return for a zero amount, so a zero amount
			// still locks and saves the record.
			if (BuchPeriode.Gesperrt)
			{
				Kostenstelle.Kostenstelle.MeldungUmsätzeAusgeben(
					Sprachtools.Translate(
						"Die Buchungsperiode ({0}.{1}) ist bereits abgeschlossen.\r\n(#4#, Betrag: {2}, Kontoseite {3})",
						BuchPeriode.Monat, BuchPeriode.Jahr, Betrag, KontoSeite.Bezeichnung));
			} // if

			bool editiermodusAktiv = false;
			try
			{
				TryQueryEditmode();
				editiermodusAktiv = true;

				// Each step is the exact opposite of the matching branch in UmsatzBuchen. Both
				// methods must be changed together, or a reversal will not cancel its booking.
				if (KontoSeite == KontoSeite.Soll)
				{
					if (BuchPeriode.PeriodeStatus == BPStatus.Aktuell)
					{
						UmsatzSollAktPeriode -= Betrag;
						UmsatzSollJahr -= Betrag;
					}
					else if (BuchPeriode.PeriodeStatus == BPStatus.Folgeperiode)
					{
						UmsatzSollFolgePeriode -= Betrag;
						UmsatzSollJahr -= Betrag;
					}
					else if (BuchPeriode.PeriodeStatus == BPStatus.Vorperiode)
					{
						UmsatzSollVorPeriode -= Betrag;
						UmsatzSollJahr -= Betrag;
					}
					else if (BuchPeriode.PeriodeStatus == BPStatus.LtzMonVorjahr)
					{
						UmsatzSollLMVorJahr -= Betrag;
						UmsatzSollVorJahr -= Betrag;
					}
					else if (BuchPeriode.Jahresabschluss == Jahresabschluss.Vorläufig)
					{
						UmsatzSollVorJahr -= Betrag;

						if (BuchPeriode.Monat == 12)
						{
							UmsatzSollLMVorJahr -= Betrag;
						} // if
					}
					else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorjahr.ID)
					{
						UmsatzSollVorJahr -= Betrag;

						if (BuchPeriode.Monat == 12)
						{
							UmsatzSollLMVorJahr -= Betrag;
						} // if
					}
					else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorvorjahr.ID)
					{
						UmsatzSoll2VorJahr -= Betrag;
						// This reverses the Soll booking two years back, so the stored balance
						// rises again.
						Saldo2VorJahr += Betrag;
					}
					else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Aktuell.ID)
					{
						UmsatzSollJahr -= Betrag;
					} // if

					UmsatzSollGesamt -= Betrag;
				}
				else
				{
					if (BuchPeriode.PeriodeStatus == BPStatus.Aktuell)
					{
						UmsatzHabenAktPeriode -= Betrag;
						UmsatzHabenJahr -= Betrag;
					}
					else if (BuchPeriode.PeriodeStatus == BPStatus.Folgeperiode)
					{
						UmsatzHabenFolgePeriode -= Betrag;
						UmsatzHabenJahr -= Betrag;
					}
					else if (BuchPeriode.PeriodeStatus == BPStatus.Vorperiode)
					{
						UmsatzHabenVorPeriode -= Betrag;
						UmsatzHabenJahr -= Betrag;
					}
					else if (BuchPeriode.PeriodeStatus == BPStatus.LtzMonVorjahr)
					{
						UmsatzHabenLMVorJahr -= Betrag;
						UmsatzHabenVorJahr -= Betrag;
					}
					else if (BuchPeriode.Jahresabschluss == Jahresabschluss.Vorläufig)
					{
						UmsatzHabenVorJahr -= Betrag;

						if (BuchPeriode.Monat == 12)
						{
							UmsatzHabenLMVorJahr -= Betrag;
						} // if
					}
					else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorjahr.ID)
					{
						UmsatzHabenVorJahr -= Betrag;

						if (BuchPeriode.Monat == 12)
						{
							UmsatzHabenLMVorJahr -= Betrag;
						} // if
					}
					else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorvorjahr.ID)
					{
						UmsatzHaben2VorJahr -= Betrag;
						Saldo2VorJahr -= Betrag;
					}
					else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Aktuell.ID)
					{
						UmsatzHabenJahr -= Betrag;
					} // if

					UmsatzHabenGesamt -= Betrag;
				} // if
			}
			catch
			{
				throw;
			} // try
			finally
			{
				// Once the lock is held, saves and releases it even when a step above throws.
				if (editiermodusAktiv)
				{
					Save_and_LeaveEditmode();
				} // if
			} // finally
		} // UmsatzLöschen

		/// <summary>
		/// falls der rowlocker in Verwendung ist wird der Bearbeitungsmodus gesetzt
		/// </summary>
		public bool TryQueryEditmode()
		{
			// With the multi-row locker in use there is no retry loop; the locker decides.
			if (MRL_Base.MRLVerwenden)
			{
				return QueryEditmode();
			} // if

			// Outside the multi-row locker, locking is retried 80 times at 500 ms, about 40
			// seconds. After that the user is asked, and Retry starts another 80 attempts.
			int versuche = 0;
			bool result;

			while (true)
			{
				try
				{
					result = QueryEditmodeOrg();
				}
				catch (ApplicationException ex)
				{
					// Only a failure whose inner exception is an EditmodeFailedException is
					// retried. Any other ApplicationException is rethrown at once.
					if (ex.InnerException != null && ex.InnerException is EditmodeFailedException)
					{
						if (++versuche < 80)
						{
							Thread.Sleep(500);

							continue;
						} // if

						if (VerweisManager.SendMessage(ex.Message + "\r\n\r\n"
						                               + Sprachtools.Translate("Sie können nun den Besitzer der Datensatzsperre darum bitten,\r\ndiesen Datensatz freizugeben (Bearbeiten-Modus verlassen).") + "\r\n\r\n" + Sprachtools.Translate("Um danach den Vorgang fortzusetzen <Wiederholen> wählen, ansonsten <Abbrechen>."),
						                              Sprachtools.Translate("Datensatzsperre verweigert"), MessageType.Question, MessageOptions.RetryCancel) == MessageOption.Retry)
						{
							versuche = 0;

							continue;
						} // if
					} // if

					throw;
				} // try

				break;
			} // while

			return result;
		} // TryQueryEditmode

		/// <summary>
		/// findet das erste <see cref="PersonKonto"/> nach Nummer
		/// </summary>
		public static PersonKonto ErstesKonto(KontoArt KontoArt)
		{
			// The default customer or supplier is left out, so it is never returned as the first
			// account. With no other account of that type the result is null.
			object erstesKonto = KontoArt == KontoArt.Lieferant
			                     	? DbConnection.Current.getScalar(string.Format("SELECT MIN(Nummer) FROM kunden WHERE KundenID<>{0} AND eTyp={1}",
			                     	                                               DefaultLieferantID, GeschäftspartnerTyp.Lieferant.ID))
			                     	: DbConnection.Current.getScalar(string.Format("SELECT MIN(Nummer) FROM kunden WHERE KundenID<>{0} AND eTyp={1}",
			                     	                                               DefaultKundenID, GeschäftspartnerTyp.Kunde.ID));

			return erstesKonto != null ? PersonKontoLaden(User.Current, Convert.ToInt32(erstesKonto), KontoArt) : null;
		} // ErstesKonto

		/// <summary>
		/// findet das letzte <see cref="PersonKonto"/> nach Nummer
		/// </summary>
		public static PersonKonto LetztesKonto(KontoArt KontoArt)
		{
			// As in ErstesKonto, the default partner is excluded, and null is returned when there
			// is no other account.
			object letztesKonto = KontoArt == KontoArt.Lieferant
			                      	? DbConnection.Current.getScalar(string.Format("SELECT MAX(Nummer) FROM kunden WHERE KundenID<>{0} AND eTyp={1}",
			                      	                                              DefaultLieferantID, GeschäftspartnerTyp.Lieferant.ID))
			                      	: DbConnection.Current.getScalar(string.Format("SELECT MAX(Nummer) FROM kunden WHERE KundenID<>{0} AND eTyp={1}",
			                      	                                              DefaultKundenID, GeschäftspartnerTyp.Kunde.ID));

			return letztesKonto != null ? PersonKontoLaden(User.Current, Convert.ToInt32(letztesKonto), KontoArt) : null;
		} // LetztesKonto

		/// <summary>
		/// setzt diverse <see cref="PersonKonto"/>felder am Periodenabschluss zurück
		/// </summary>
		public static void PeriodenAbschluss(DbConnection DbConn)
		{
			// The assignments run left to right and see the values already changed, so the order
			// is Vor = Akt, then Akt = Folge, then Folge = 0. Example: Akt Haben 300 and Folge
			// Haben 40 become Vor Haben 300, Akt Haben 40 and Folge Haben 0. Swapping the first
			// two steps would lose the closed period. The update runs over every personenkonto row
			// at once.
			DbConn.nonquery(
				"UPDATE personenkonto SET fpUmsatzSollVorPeriode=fpUmsatzSollAktPeriode,fpUmsatzHabenVorPeriode=fpUmsatzHabenAktPeriode,fpUmsatzSollAktPeriode=fpUmsatzSollFolgePeriode,fpUmsatzHabenAktPeriode=fpUmsatzHabenFolgePeriode,fpUmsatzSollFolgePeriode=0,fpUmsatzHabenFolgePeriode=0");
		} // PeriodenAbschluss

		/// <summary>
		/// erzeugt ein <see cref="PersonKonto"/>, zunächst einmal wird herausgefunden um
		/// welche Art von persönlichem Konto es sich handelt.
		/// </summary>
		/// <param name="Nummer">Kontonummer</param>
		/// <returns>Personenkonto</returns>
		public static PersonKonto PersonKontoLaden(int Nummer)
		{
			PersonKonto result;
			string query = "SELECT KundenID,KontoID,eTyp FROM kunden WHERE Nummer=" + Nummer;
			IList row = DbConnection.Current.getSingleRow_Raw(query);

			// Without a kunden row for this number, an account with ID -1 is built, and its Load
			// fails.
			if (row == null || row[0] == null)
			{
				result = new PersonKonto(-1);
			}
			else if (row[1] != null)
			{
				result = new PersonKonto(Convert.ToInt32(row[1]));
			}
			else
			{
				// The kunden row has no personenkonto yet, so one is created, linked to the row
				// with the same number and type, and then loaded through its new ID.
				KontoArt KontoArt = GeschäftspartnerTyp.GetByID(Convert.ToInt32(row[2])) == GeschäftspartnerTyp.Kunde
				                    	? KontoArt.Kunde
				                    	: KontoArt.Lieferant;

				result = new PersonKonto(KontoArt);

				if (KontoArt != KontoArt.Kein)
				{
					DbConnection.Current.UpdateValues("kunden", string.Format("Nummer={0} AND eTyp={1}", Nummer, KontoArt.ID),
						new Parameter("KontoID", DbConnection.NullsafeInt(result.ID)));
				} // if

				// kontoNr is set after loading so that the number just looked up is kept.
				result = new PersonKonto(result.ID) {kontoNr = Nummer};
			} // if

			return result;
		} // PersonKontoLaden

		/// <summary>
		/// erzeugt ein <see cref="PersonKonto"/>, zunächst einmal wird herausgefunden um
		/// welche Art von persönlichem Konto es sich handelt.
		/// </summary>
		/// <param name="Nummer">Kontonummer</param>
		/// <param name="KontoArt">Typ des Kontos</param>
		/// <returns>Personenkonto</returns>
		public static PersonKonto PersonKontoLaden(int Nummer, KontoArt KontoArt)
		{
			PersonKonto result;
			IList row = DbConnection.Current.getSingleRow_Raw(string.Format("SELECT KundenID,KontoID,eTyp FROM kunden WHERE (Nummer={0} OR UST={1}) AND eTyp={2}", Nummer, Nummer, KontoArt.ID));

			if (row == null || row[0] == null)
			{
				// When no partner matches, an empty, unloaded account with Kontoexistiert false is
				// returned instead of an exception.
				result = new PersonKonto();
			}
			else if (row[1] != null)
			{
				result = new PersonKonto(Convert.ToInt32(row[1]));
			}
			else
			{
				// An explicit Kunde or Lieferant wins. Any other kind is derived from the partner
				// type of the row.
				if (KontoArt != KontoArt.Kunde && KontoArt != KontoArt.Lieferant)
				{
					KontoArt = GeschäftspartnerTyp.GetByID(Convert.ToInt32(row[2])) == GeschäftspartnerTyp.Kunde
					           	? KontoArt.Kunde
					           	: KontoArt.Lieferant;
				} // if

				result = new PersonKonto(KontoArt);

				if (KontoArt != KontoArt.Kein)
				{
					DbConnection.Current.UpdateValues("kunden",
						string.Format("Nummer={0} AND eTyp={1}", Nummer, (KontoArt == KontoArt.Lieferant
						                                                   	? GeschäftspartnerTyp.Lieferant
						                                                   	: GeschäftspartnerTyp.Kunde).ID),
						new Parameter("KontoID", DbConnection.NullsafeInt(result.ID)));
				} // if

				result = new PersonKonto(result.ID) {kontoNr = Nummer};
			} // if

			return result;
		} // PersonKontoLaden

		/// <summary>
		/// erzeugt ein <see cref="PersonKonto"/>, zunächst einmal wird herausgefunden um
		/// welche Art von persönlichem Konto es sich handelt.
		/// </summary>
		/// <param name="Nummer">Kontonummer</param>
		/// <param name="KontoArt">Typ des Kontos</param>
		/// <returns>Personenkonto</returns>
		public static PersonKonto PersonKontoLaden(User User, int Nummer, KontoArt KontoArt)
		{
			PersonKonto result;
			string query = "SELECT KundenID,KontoID,eTyp FROM kunden WHERE Nummer=" + Nummer;

			// Other account kinds add no type filter, so the first row with that number is used.
			if (KontoArt == KontoArt.Lieferant)
			{
				query += " AND eTyp=" + GeschäftspartnerTyp.Lieferant.ID;
			}
			else if (KontoArt == KontoArt.Kunde)
			{
				query += " AND eTyp=" + GeschäftspartnerTyp.Kunde.ID;
			} // if

			IList row = User.Datenbankverbindung.getSingleRow_Raw(query);

			if (row == null || row[0] == null)
			{
				// Without a matching kunden row, an account with ID -1 is built, and its Load
				// fails.
				result = new PersonKonto(-1);
			}
			else if (row[1] != null)
			{
				result = new PersonKonto(Convert.ToInt32(row[1]));
			}
			else
			{
				if (KontoArt != KontoArt.Kunde && KontoArt != KontoArt.Lieferant)
				{
					KontoArt = GeschäftspartnerTyp.GetByID(Convert.ToInt32(row[2])) == GeschäftspartnerTyp.Kunde
					           	? KontoArt.Kunde
					           	: KontoArt.Lieferant;
				} // if

				result = new PersonKonto(KontoArt);

				if (KontoArt != KontoArt.Kein)
				{
					// The kunden row is linked to the newly created personenkonto before that
					// account is loaded again.
					User.Datenbankverbindung.UpdateValues("kunden", string.Format("Nummer={0} AND eTyp={1}", Nummer, KontoArt.ID),
						new Parameter("KontoID", DbConnection.NullsafeInt(result.ID)));
				} // if

				result = new PersonKonto(result.ID) {kontoNr = Nummer};
			} // if

			return result;
		} // PersonKontoLaden

		/// <summary>
		/// setzt diverse <see cref="PersonKonto"/>felder am vorläufigen Jahresabschluss zurück
		/// </summary>
		public static void VorlJahresAbschluss(DbConnection DbConn)
		{
			// The assignments run left to right, and each one sees the values already changed
			// earlier in the same statement. So every year column is shifted from the oldest end
			// first. Vortrag2VorJahr and Saldo2VorJahr take the prior-year values before
			// VortragVorJahr is overwritten. The prior-year totals take Jahr minus FolgePeriode
			// before the Jahr totals are reset to the FolgePeriode values. Example: Vortrag 100,
			// HabenJahr 500, SollJahr 200, HabenFolgePeriode 50, SollFolgePeriode 0. Afterwards
			// VortragVorJahr is 100, HabenVorJahr 450, SollVorJahr 200, HabenJahr 50, SollJahr 0
			// and Vortrag 0. Reordering the SET list would copy values that have already been
			// shifted.
			DbConn.nonquery(
				"UPDATE personenkonto SET fpVortrag2VorJahr=fpVortragVorJahr,fpSaldo2VorJahr=fpVortragVorJahr+(fpUmsatzHabenVorJahr-fpUmsatzSollVorJahr),fpUmsatzSoll2VorJahr=fpUmsatzSollVorJahr,fpUmsatzHaben2VorJahr=fpUmsatzHabenVorJahr,fpVortragVorJahr=fpVortrag,fpUmsatzSollVorJahr=fpUmsatzSollJahr-fpUmsatzSollFolgePeriode,fpUmsatzHabenVorJahr=fpUmsatzHabenJahr-fpUmsatzHabenFolgePeriode,fpVortrag=0,fpUmsatzSollJahr=fpUmsatzSollFolgePeriode,fpUmsatzHabenJahr=fpUmsatzHabenFolgePeriode,fpUmsatzSollVorPeriode=0,fpUmsatzHabenVorPeriode=0,fpUmsatzSollLMVorjahr=fpUmsatzSollAktPeriode,fpUmsatzHabenLMVorjahr=fpUmsatzHabenAktPeriode,fpUmsatzSollAktPeriode=fpUmsatzSollFolgePeriode,fpUmsatzHabenAktPeriode=fpUmsatzHabenFolgePeriode,fpUmsatzSollFolgePeriode=0,fpUmsatzHabenFolgePeriode=0");
		} // VorlJahresAbschluss
	} // class PersonKonto
} // namespace FiBuModul.Base
