/*
 * Represents a recurring booking: a stored posting template with a schedule that turns into a
 * regular Standardbuchung once per period. Records are loaded from and saved to the
 * WiederkehrendeBuchung table, with its split accounts and user visibility entries. Each period
 * follows a fixed order. NächstePeriodeAktivieren clears the pending flag and computes the next
 * due date from the last one. PeriodeAbschließen then posts a Standardbuchung, advances the period
 * counter and due dates, and sets the flag again. GetOffeneWiederkehrendeBuchungen finds active,
 * already released records whose reminder date has been reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten.Benutzer;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;

namespace ReWeModul
{
	namespace Buchung
	{
		namespace Data
		{
			public class WiederkehrendeBuchung : Standardbuchung
			{
				#region Standardkonstruktoren + Caching


				/// <summary>
				/// Creates a new, unsaved recurring booking with default values. It throws right
				/// away under a demo dongle when the demo limits apply. The schedule starts today
				/// on the database server and has no real end, because the end is
				/// DateTime.MaxValue. A number is drawn from the running number series at once, but
				/// it is only written back to the series in Save.
				/// </summary>
				public WiederkehrendeBuchung(User User) : base(User)
				{
					if (CallaTia.Lizenzen.IsZephirDemoDongle && CheckDemoConstraints())
						throw new ZephirDemoException();
					base.User = User;
					Bearbeiter = User;
					dbConn = user.Datenbankverbindung;
					fibuParameter = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(user);
					BuchungID = 0;
					stapelKennzeichen = FiBuModul.Base.StapelKennzeichenTyp.Manuell_Buchung;
					währungID = Mandant.Current.WährungID;
					Herkunft = FiBuModul.Base.Herkunft.Rewe;
					kurs = 1.00M;
					isFremdwährung = false;
					datevAktiv = true;
					IsNew = true;
					Modified = true;
					Aufteilen = false;
					startDatum = dbConn.GetDate();
					endeDatum = DateTime.MaxValue.Date;
					lfdnr = new LaufnummerAlpha(NummerTyp.WiederkehrendeBuchungsNr, "wiederkehrendebuchung", "Nummer");
					wiederkehrendeBuchungNummer = lfdnr.Nummer;
				}

				/// <summary>
				/// Loads an existing record by its ID and then creates the row locker for that same
				/// ID. BuchungID must be set before Load, because both the query and the locker use
				/// it.
				/// </summary>
				public WiederkehrendeBuchung(User User, int WiederkehrendeBuchungID) : base(User)
				{
					this.User = User;
					base.DatevAktiv = true;
					base.Aufteilen = false;
					fibuParameter = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(user);
					dbConn = user.Datenbankverbindung;
					BuchungID = WiederkehrendeBuchungID;
					Load();
					rowVersionInfo = CreateDataRowLocker();
				}

				/// <summary>
				/// Builds a recurring booking from an ordinary booking by copying its posting data.
				/// It gets a fresh number and an open-ended schedule starting today, is active,
				/// needs no pending activation, and starts at period 0.
				/// </summary>
				public WiederkehrendeBuchung(User User, Standardbuchung AktBuchung) : base(User)
				{
					user = User;
					dbConn = user.Datenbankverbindung;
					Datenkopieren(AktBuchung, false, false);
					lfdnr = new LaufnummerAlpha(NummerTyp.WiederkehrendeBuchungsNr, "wiederkehrendebuchung", "Nummer");
					wiederkehrendeBuchungNummer = lfdnr.Nummer;
					startDatum = dbConn.GetDate();
					endeDatum = DateTime.MaxValue.Date;
					Aktiv = true;
					aktivierungAusstehend = false;
					aktPeriode = 0;
				}

				/// <summary>
				/// Copies another recurring booking, including its schedule settings and next due
				/// date. The source's Datumaktualisieren flag is passed on to the data copy. The
				/// copy gets a new number, no last due date, and restarts at period 0 with no
				/// activation pending.
				/// </summary>
				public WiederkehrendeBuchung(User User, WiederkehrendeBuchung AktBuchung) : base(User)
				{
					user = User;
					dbConn = user.Datenbankverbindung;
					aktWiederkehrendeBuchung = AktBuchung;
					datumaktualisieren = aktWiederkehrendeBuchung.Datumaktualisieren;
					Datenkopieren(AktBuchung, false, datumaktualisieren);
					lfdnr = new LaufnummerAlpha(NummerTyp.WiederkehrendeBuchungsNr, "wiederkehrendebuchung", "Nummer");
					wiederkehrendeBuchungNummer = lfdnr.Nummer;
					ZahlungsArt = aktWiederkehrendeBuchung.ZahlungsArt;
					Bezeichnung = aktWiederkehrendeBuchung.Bezeichnung;
					StartDatum = aktWiederkehrendeBuchung.StartDatum;
					EndeDatum = aktWiederkehrendeBuchung.EndeDatum;
					anzTageVorherErinnern = aktWiederkehrendeBuchung.AnzahlTageVorherErinnern;
					PeriodenDauer = aktWiederkehrendeBuchung.PeriodenDauer;
					PeriodenTyp = aktWiederkehrendeBuchung.PeriodenTyp;
					AktuellePeriodennummer = aktWiederkehrendeBuchung.AktuellePeriodennummer;
					NächsterTermin = aktWiederkehrendeBuchung.NächsterTermin;
					buchungenAmPeriodenanfangErstellen = aktWiederkehrendeBuchung.BuchungenAmPeriodenanfangErstellen;
					letzterTermin = null;
					Aktiv = true;
					aktivierungAusstehend = false;
					aktPeriode = 0;
				}

				#endregion

				#region Felder

				/// <summary>
				/// Shared cache by ID, switched on and off through the static Caching property;
				/// null means caching is off.
				/// </summary>
				public static Dictionary<int, WiederkehrendeBuchung> DictWiederkehrendeBuchungenCache;

				private WiederkehrendeBuchung aktWiederkehrendeBuchung = null;

				private List<UserSichtbarkeiten> sichtbarkeiten = new List<UserSichtbarkeiten>();

				private LaufnummerAlpha lfdnr;

				private DateTime endeDatum;

				private DateTime startDatum;

				private ZephirDate letzterTermin;

				private ZephirDate nächsterTermin;

				private bool aktiv;

				/// <summary>
				/// True while the current period still has to be released with
				/// NächstePeriodeAktivieren before PeriodeAbschließen may post it.
				/// </summary>
				private bool aktivierungAusstehend = true;

				private bool buchungenAmPeriodenanfangErstellen;

				private PeriodenTypWiederkehrendeBuchung periodenTyp = PeriodenTypWiederkehrendeBuchung.Monatlich;

				/// <summary>
				/// Aktuelle Periode
				/// </summary>
				private int aktPeriode;

				/// <summary>
				/// Offset für die Berechnung der aktuellen Periode. Ist er bei Abruf der Periode nicht 0, so hat die aktuelle Periode aktPeriode + aktPeriodeOfs.
				/// Es sollte nur kurzfristig (im try-catch-Block) gesetzt werden.
				/// </summary>
				private int aktPeriodeOfs;

				/// <summary>
				/// Datumsaktualisierung
				/// </summary>
				private bool datumaktualisieren = true;

				/// <summary>
				/// Anzahl Tage vorher erinnern
				/// </summary>
				private int anzTageVorherErinnern;

				/// <summary>
				/// Set to the period read in Load.
				/// </summary>
				private int aktPeriode_Backup = -1;

				private int periodenDauer = 1;

				/// <summary>
				/// Die Buchungsbezeichnung
				/// </summary>
				private string bezeichnung = "";

				/// <summary>
				/// Die Buchungsnummer
				/// </summary>
				private string wiederkehrendeBuchungNummer;

				#endregion

				#region Eigenschaften

				/// <summary>
				/// Frei oder eingeschränkte Sichtbarkeiten
				/// </summary>
				public List<UserSichtbarkeiten> Sichtbarkeiten
				{
					set => sichtbarkeiten = value;
					get => sichtbarkeiten;
				}


				/// <summary>
				/// Enum für den Periodentyp (nur Anzeige).
				/// </summary>
				public PeriodenTypWiederkehrendeBuchung PeriodenTyp
				{
					set
					{
						// Rejects null so that NächstenTerminBerechnen always has a type to
						// compare against.
						periodenTyp = value ?? throw new ArgumentException(Sprachtools.Translate("Der Periodentyp darf nicht null sein."));
					}
					get => periodenTyp;
				}

				/// <summary>
				/// Gibt die LaufendeNummer Instanz der wiederkehrenden Buchung zurück.
				/// </summary>
				public LaufnummerAlpha LaufendeNummer => lfdnr;

				/// <summary>
				/// Endedatum der wiederkehrenden Buchung
				/// </summary>
				public DateTime EndeDatum
				{
					set => endeDatum = value;
					get => endeDatum;
				}


				/// <summary>
				/// Startdatum der wiederkehrenden Buchung
				/// </summary>
				public DateTime StartDatum
				{
					set => startDatum = value;
					get => startDatum;
				}


				/// <summary>
				/// Letzter Termin der wiederkehrenden Buchung
				/// </summary>
				public ZephirDate LetzterTermin => letzterTermin;

				/// <summary>
				/// Nächster Erinnerungstermin
				/// </summary>
				public ZephirDate NächsterErinnerungsTermin
				{
					get
					{
						// Counts back from the next due date. More than 30 days are counted as
						// calendar days; otherwise only weekdays that are not holidays are
						// counted.
						if (nächsterTermin == null)
							return null;

						if (anzTageVorherErinnern > 30)
							return new ZephirDate(nächsterTermin.Datum.AddDays(-anzTageVorherErinnern));

						int AnzTage = anzTageVorherErinnern;
						DateTime erinnerungsDatum = nächsterTermin.Datum;
						// A MinValue date is returned as it is, because stepping back from it with
						// AddDays(-1) would throw.
						if (erinnerungsDatum != DateTime.MinValue)
						{
							// Each pass first checks the current day and then steps back one day,
							// so the due date itself counts. Example: due Wednesday with 2
							// reminder days and no holidays gives Wednesday (1 left), Tuesday (0
							// left), result Monday. With 0 days the due date itself is returned.
							while (AnzTage != 0)
							{
								if (((erinnerungsDatum.DayOfWeek != DayOfWeek.Saturday) && (erinnerungsDatum.DayOfWeek != DayOfWeek.Sunday)) && !Mgmt.Kalender.FeiertagTools.IsGültigerFeiertag(erinnerungsDatum))
									AnzTage--;
								erinnerungsDatum = erinnerungsDatum.AddDays(-1);
							}
						}
						return new ZephirDate(erinnerungsDatum);
					}
				}


				/// <summary>
				/// Nächster Termin der wiederkehrenden Buchung
				/// </summary>
				public ZephirDate NächsterTermin
				{
					set => nächsterTermin = value;
					get => nächsterTermin;
				}


				/// <summary>
				/// Zeigt an, ob die wiederkehrende Buchung aktiv ist.
				/// </summary>
				public bool Aktiv
				{
					set => aktiv = value;
					get => aktiv;
				}

				/// <summary>
				/// Zeigt an, dass eine Buchungs-Aktivierung in der Stapelbuchung aussteht.
				/// </summary>
				public bool AktivierungAusstehend => aktivierungAusstehend && aktiv;

				/// <summary>
				/// Schaltet die Buchungen so um, dass sie nicht am Ende der Periode sondern am Anfang der Periode erstellt werden
				/// </summary>
				public bool BuchungenAmPeriodenanfangErstellen
				{
					set => buchungenAmPeriodenanfangErstellen = value;
					get => buchungenAmPeriodenanfangErstellen;
				}

				/// <summary>
				/// WiederkehrendeBuchungCache: Default (null) = kein Caching. Einmal aktiviert wird normales Caching aktiviert. Ein weiterer Aufruf setzt das Caching zurück.
				/// </summary>
				public static bool Caching
				{
					set
					{
						// The assigned value is not read. If the getter reports true (dictionary
						// null), a new empty dictionary is created; otherwise the existing one is
						// cleared and set to null. So each assignment toggles the state.
						if (Caching)
							DictWiederkehrendeBuchungenCache = new Dictionary<int, WiederkehrendeBuchung>();
						else
						{
							DictWiederkehrendeBuchungenCache.Clear();
							DictWiederkehrendeBuchungenCache = null;
						}
					}
					// Reports true while no cache dictionary exists.
					get => DictWiederkehrendeBuchungenCache == null;
				}

				/// <summary>
				/// Datumsaktualisierung als Datenlevel-Propertie
				/// </summary>
				public bool Datumaktualisieren
				{
					set => datumaktualisieren = value;
					get => datumaktualisieren;
				}

				/// <summary>
				/// Aktuelle Periode
				/// </summary>
				public int AktuellePeriodennummer
				{
					set => aktPeriode = value;
					// The offset is normally 0; Save resets it before writing, so the stored
					// period equals aktPeriode.
					get => aktPeriode + aktPeriodeOfs;
				}

				/// <summary>
				/// Anzahl Tage vorher erinnern
				/// </summary>
				public int AnzahlTageVorherErinnern
				{
					set
					{
						// Zero is allowed and makes the reminder date equal the due date.
						if (value < 0)
							throw new ArgumentException(Sprachtools.Translate("Die Anzahl der Erinnerungstage darf nicht negativ sein."));
						anzTageVorherErinnern = value;
					}
					get => anzTageVorherErinnern;
				}

				/// <summary>
				/// Die Dauer einer Periode wird verwendet, um die nächste Periode zu berechnen.: z.B. Alle 4 Wochen (PeriodenDauer=4, PeriodenTyp=Wöchentlich -> Alle 4 Wochen)
				/// </summary>
				public int PeriodenDauer
				{
					set
					{
						// Must be at least 1, so every step in NächstenTerminBerechnen moves the
						// date forward.
						if (value <= 0)
							throw new ArgumentException(Sprachtools.Translate("Die Periodendauer darf nicht negativ oder null sein."));
						periodenDauer = value;
					}
					get => periodenDauer;
				}

				/// <summary>
				/// Die Buchungsbezeichnung
				/// </summary>
				public string Bezeichnung
				{
					set => bezeichnung = value;
					get => bezeichnung;
				}

				/// <summary>
				/// Die Buchungsnummer
				/// </summary>
				public string WiederkehrendeBuchungNummer
				{
					set => wiederkehrendeBuchungNummer = value;
					get => wiederkehrendeBuchungNummer;
				}

				#endregion

				protected override DataRowLocker CreateDataRowLocker()
				{
					// Locks this record's row in the WiederkehrendeBuchung table by its current
					// BuchungID. After an insert it has to be created again, because the ID only
					// exists then.
					return new DataRowLocker(user, "WiederkehrendeBuchung", "WiederkehrendeBuchungID", BuchungID);
				}

				public virtual void Delete()
				{
					// Edit mode is acquired before the transaction starts, so a locked record
					// fails before anything is deleted.
					QueryEditmode();
					try
					{
						dbConn.BeginTransaction_OBSOLETE();

						dbConn.nonquery("DELETE FROM WiederkehrendeBuchung WHERE WiederkehrendeBuchungID=" + ID.ToString());

						Deleted = true;
						dbConn.Commit_OBSOLETE();
					}
					catch (Exception exc)
					{
						// On any failure the transaction is rolled back and edit mode released.
						// Edit-mode and illegal-operation errors are wrapped into an
						// ApplicationException that names the booking number; all other errors are
						// rethrown.
						Aufteilen = false;
						dbConn.Rollback_OBSOLETE();
						LeaveEditmode();
						if (exc is EditmodeFailedException)
						{
							throw new ApplicationException(Sprachtools.Translate("Die Buchung Nr.{0} kann nicht gelöscht werden.\n{1}", wiederkehrendeBuchungNummer, exc.Message));
						}
						else if (exc is ZephirIllegalOperationException)
						{
							throw new ApplicationException(Sprachtools.Translate("Die Buchung Nr.{0} kann nicht gelöscht werden.\n{1}", wiederkehrendeBuchungNummer, exc.Message));
						}
						else
						{
							throw exc;
						}
					}
				}

				protected override void Load()
				{
					// The joins add the tax key number and DATEV key number as StNummer and
					// DatevNummer. No matching row means the ID does not exist.
					using (IDataReaderEx rdr = dbConn.getResultReaderEx("SELECT *, ss.Nummer AS StNummer, ds.Nummer AS DatevNummer FROM WiederkehrendeBuchung bu LEFT JOIN buchungsperiode p ON p.PeriodeID=bu.PeriodeID LEFT JOIN sitzung si ON si.SitzungID=bu.SitzungID LEFT JOIN steuerschluessel ss ON ss.SteuerschluesselID = bu.SteuerschluesselID1 LEFT JOIN datevsteuerschluessel ds ON bu.DatevSteuerschluessel = ds.DatevStSchlID WHERE bu.WiederkehrendeBuchungID= " + BuchungID.ToString()))
					{
						if (!rdr.Read())
							throw new ApplicationException(Sprachtools.Translate("Der Datensatz konnte nicht gefunden werden"));

						wiederkehrendeBuchungNummer = rdr.GetString("Nummer");
						BuchungText = rdr.GetString("aBuchungText");
						Fakturahinweis = rdr.GetNullsafeString("aFakturaNotizen");
						Herkunft = (FiBuModul.Base.Herkunft)rdr.GetInt32("eHerkunft");
						BuchungDatum = rdr.GetDateTime("dateaktDatum");
						Belegdatum = rdr.GetDateTime("dateBelegDatum");
						LeistungsDatum = rdr.GetZephirDate("dateLeistungsDatum");
						Belegnummer1 = rdr.GetString("aBelegnr1");
						UrsprungsBelegnummer1 = rdr.GetString("aUrsprungsBelegnr1");
						Belegnummer2 = rdr.GetString("aBelegnr2");
						kontoHabenNr = rdr.GetInt32("KontoHaben");
						kontoHabenID = rdr.GetNullsafeInt("KontoHabenID");
						kontoSollNr = rdr.GetInt32("KontoSoll");
						kontoSollID = rdr.GetNullsafeInt("KontoSollID");
						sammelkontoEKID = rdr.GetNullsafeInt("SammelkontoEK");
						sammelkontoVKID = rdr.GetNullsafeInt("SammelkontoVK");
						KSTSollID = rdr.GetNullsafeInt("KostenstelleSollID");
						KSTHabenID = rdr.GetNullsafeInt("KostenstelleHabenID");
						KTRSollID = rdr.GetNullsafeInt("KostentraegerSollID");
						KTRHabenID = rdr.GetNullsafeInt("KostentraegerHabenID");
						bearbeiterID = rdr.GetInt32("BearbeiterID");
						DatevSchl = rdr.GetInt32("DatevSteuerschluessel");
						Betrag = rdr.GetDecimal("fpBetrag");
						SkontoBetrag = rdr.GetDecimal("fpSkonto");
						periodeID = rdr.GetNullsafeInt("PeriodeID");
						SitzungID = rdr.GetNullsafeInt("sitzungID");
						datevAktiv = rdr.GetBoolean("bDatevAktiv");
						kontoArtHaben = FiBuModul.Base.KontoArt.GetByID(rdr.GetInt32("eKontoArtHaben"));
						Anzahlungsart = (FiBuModul.Base.Anzahlungsart)rdr.GetInt32("eAnzahlungsArt");
						kontoArtSoll = FiBuModul.Base.KontoArt.GetByID(rdr.GetInt32("eKontoArtSoll"));
						stapelKennzeichen = (FiBuModul.Base.StapelKennzeichenTyp)rdr.GetInt32("eStapelKennzeichen");
						kurs = rdr.GetDecimal("fpKurs");
						währungID = rdr.GetInt32("waehrungID");
						zahlbedingungID = rdr.GetNullsafeInt("ZahlungsbedingungID");
						DatumMitSkonto1 = rdr.GetZephirDate("dateFaelligMitSK1");
						DatumMitSkonto2 = rdr.GetZephirDate("dateFaelligMitSK2");
						DatumOhneSkonto = rdr.GetZephirDate("dateFaelligOhneSK");
						zahlungsArt = FiBuModul.Base.ZahlungsArt.GetByID(rdr.GetInt32("eZahlungsart"));
						datevStSchlNummer = rdr.IsDBNull("DatevNummer") ? "" : rdr.GetString("DatevNummer");
						stSchlNummer = rdr.GetNullsafeInt("StNummer");
						// A currency other than the current client's currency marks the booking as
						// foreign currency.
						isFremdwährung = !(währungID == Mandant.Current.WährungID);
						Aufteilen = rdr.GetBoolean("bAufgeteilt");
						// The tax columns are numbered from 1, so index i reads columns with
						// suffix i+1 for each tax key slot.
						for (int i = 0 ; i < stSchlIDs.Length ; i++)
						{
							string strJob = (i + 1).ToString();
							stSchlIDs[i] = DbConnection.DBToInt(rdr.GetValue("SteuerschluesselID" + strJob));
							SteuerBetrag[i] = rdr.GetDecimal("fpSteuerBetrag" + strJob);
							Steuersatz[i] = rdr.GetDecimal("fpSteuersatz" + strJob);
							StSchlWert[i] = rdr.GetDecimal("fpStSchlWert" + strJob);
						}
						bezeichnung = rdr.GetString("aBezeichnung");
						startDatum = rdr.GetDateTime("dateStart");
						endeDatum = rdr.GetDateTime("dateEnde");
						// These go through the validating properties, so a stored negative
						// reminder count, a period length of 0 or below, or a null period type
						// makes Load throw.
						AnzahlTageVorherErinnern = rdr.GetInt32("anzTageVorherErinnern");
						PeriodenDauer = rdr.GetInt32("PeriodenDauer");
						PeriodenTyp = PeriodenTypWiederkehrendeBuchung.GetByID(rdr.GetInt32("ePeriodenTyp"));
						aktPeriode = rdr.GetInt32("aktPeriode");
						bearbeiterID = rdr.GetInt32("BearbeiterID");
						aktivierungAusstehend = rdr.GetBoolean("bAktivierungAusstehend");
						nächsterTermin = rdr.GetZephirDate("dateNaechsterTermin");
						letzterTermin = rdr.GetZephirDate("dateLetzterTermin");
						aktiv = rdr.GetBoolean("bAktiv");
						buchungenAmPeriodenanfangErstellen = rdr.GetBoolean("bBuchungenAmPeriodenanfangErstellen");
						datumaktualisieren = rdr.GetBoolean("bDatumAktualisieren");
						aktPeriode_Backup = aktPeriode;

						//Steuerschlüssel
						for (int i = 0 ; i < stSchlIDs.Length ; i++)
							stSchl[i] = stSchlIDs[i] == -1 ? null : new FiBuModul.Steuerschlüssel.Steuerschlüssel(base.user, stSchlIDs[i]);

						AufgeteilteKontenLaden();

						//Sichtbarkeiten aktuell halten
						sichtbarkeiten.Clear();
						// The visibility list is replaced with the entries stored for this booking
						// ID.
						sichtbarkeiten = UserSichtbarkeiten.SichtbarkeitenLaden(BuchungID, Daten.Benutzer.Sichtbarkeitsart.Buchung);
					}
				}

				/// <summary>
				/// Berechnet den nächsten Termin anhand des Startdatums, des Periodentyps und der Periodendauer.
				/// </summary>
				/// <param name="AktDatum">Gibt den letzten Termin an wenn gegeben, ansonsten Startdatum</param>
				public ZephirDate NächstenTerminBerechnen(ZephirDate AktDatum)
				{
					// Inactive bookings never have a next due date.
					if (!aktiv)
						return null;

					DateTime NewDate;
					// Without a previous date the schedule starts at the start date. When bookings
					// are created at the start of the period, the start date itself is the first
					// due date.
					if (AktDatum == null)
					{
						NewDate = startDatum;
						if (buchungenAmPeriodenanfangErstellen)
							return new ZephirDate(NewDate);
					}
					else
					{
						NewDate = AktDatum.Datum;
					}

					// Adds periodenDauer units of the period type. Example: weekly with duration 2
					// adds 14 days; quarterly with duration 1 adds 3 months through Util.AddMonth.
					if (periodenTyp == PeriodenTypWiederkehrendeBuchung.Täglich)
					{
						NewDate = NewDate.AddDays(periodenDauer);
					}
					else if (periodenTyp == PeriodenTypWiederkehrendeBuchung.Wöchentlich)
					{
						NewDate = NewDate.AddDays(7 * periodenDauer);
					}
					else if (periodenTyp == PeriodenTypWiederkehrendeBuchung.Monatlich)
					{
						NewDate = Util.AddMonth(NewDate, periodenDauer);
					}
					else if (periodenTyp == PeriodenTypWiederkehrendeBuchung.ZweiMonatlich)
					{
						NewDate = Util.AddMonth(NewDate, periodenDauer * 2);
					}
					else if (periodenTyp == PeriodenTypWiederkehrendeBuchung.Quartal)
					{
						NewDate = Util.AddMonth(NewDate, periodenDauer * 3);
					}
					else if (periodenTyp == PeriodenTypWiederkehrendeBuchung.HalbesJahr)
					{
						NewDate = Util.AddMonth(NewDate, periodenDauer * 6);
					}
					else if (periodenTyp == PeriodenTypWiederkehrendeBuchung.Jährlich)
					{
						NewDate = NewDate.AddYears(periodenDauer);
					}
					else
						throw new ArgumentOutOfRangeException();

					// The end date is checked before the one-day shift below; a result after it
					// ends the schedule and returns null.
					if (NewDate > endeDatum)
						return null;

					// For the first due date at the end of the period, the day before the next
					// period start is used. Example: a start on the 10th, monthly, duration 1,
					// gives the 9th of the following month. Later dates step on from the previous
					// due date without this shift.
					if (AktDatum == null && !buchungenAmPeriodenanfangErstellen)
						return new ZephirDate(NewDate.Date.AddDays(-1));
					else
						return new ZephirDate(NewDate);
				}

				/// <summary>
				/// Setzt die aktuelle Periode auf ungültig bzw. aktiviert die nächste Periode der wiederkehrenden Buchung.
				/// Nächsten Termin berechnen. Wenn nicht überschritten, aktiv lassen. Ansonsten deaktivieren.
				/// Datensatz speichern
				/// </summary>
				public void NächstePeriodeAktivieren()
				{
					// Only a pending, active booking can be released, and the caller must already
					// hold edit mode.
					if (!(AktivierungAusstehend))
						throw new ZephirIllegalOperationException(Sprachtools.Translate("Die aktuelle Periode dieser Buchung ist bereits aktiviert worden."));

					if (!(Editiermodus))
						throw new ZephirIllegalOperationException(Sprachtools.Translate("Datensatz war nicht im Editiermodus."));

					// The next due date follows from the last one, or from the start date when
					// there is none yet. If the schedule has run out, the call throws before any
					// state changes.
					nächsterTermin = NächstenTerminBerechnen(letzterTermin) ?? throw new ZephirIllegalOperationException(Sprachtools.Translate("Die letzte Periode ist erreicht. Es kann keine weitere Periode mehr aktiviert werden."));
					try
					{
						aktPeriodeOfs = 1;
						aktivierungAusstehend = false;
					}
					finally
					{
						aktPeriodeOfs = 0;
					}
					aktiv = nächsterTermin != null;
					// Save writes the released state and the new due date; it needs the edit mode
					// checked above.
					Save();
				}

				/// <summary>
				/// Informationen einer wiederkehrenden Buchung werden in eine regulär zu verbuchende Buchung umgesetzt und gespeichert.
				/// ACHTUNG: Die wiederkehrende Buchung muss zuvor aktiviert worden sein und bleibt geändert im Editiermodus zurück.
				/// </summary>
				public void PeriodeAbschließen()
				{
					// The period must have been released through NächstePeriodeAktivieren first.
					if (aktivierungAusstehend)
						throw new ZephirIllegalOperationException(Sprachtools.Translate("Sie müssen die Buchung erst im Menü Wiederkehrende Buchung freigeben."));

					if (!(Editiermodus))
						throw new ZephirIllegalOperationException(Sprachtools.Translate("Datensatz war nicht im Editiermodus."));

					try
					{
						// Posting the booking and saving the advanced schedule share one
						// transaction, so a failure in either rolls back both.
						dbConn.BeginTransaction_OBSOLETE();
						// The posting is built from this template's data and keeps the link to it
						// through WiederkehrendeBuchungID.
						Standardbuchung k = new Standardbuchung(this, false, Datumaktualisieren);
						k.WiederkehrendeBuchungID = ID;
						k.Zahlungsbedingung = Zahlungsbedingung;
						if (Zahlungsbedingung != null)
						{
							// Skonto is switched on when either skonto rate of the payment terms
							// is above 0.
							k.SkontoEin = Zahlungsbedingung.SkontoSatz > 0 || Zahlungsbedingung.SkontoSatz2 > 0;
						}
						// Due dates are computed from the new booking's document date before it is
						// posted.
						ZahlungsbedingungAktualisieren(k.Belegdatum);
						k.StandardBuchungVerbuchen();
						// After posting, the period counter moves on and the last due date becomes
						// the current one. The next due date is computed from it; a null result
						// deactivates the booking. The pending flag is set again, so the next
						// period needs a new release.
						aktPeriode++;
						aktPeriodeOfs = 0;
						letzterTermin = nächsterTermin;
						nächsterTermin = NächstenTerminBerechnen(nächsterTermin);
						aktiv = nächsterTermin != null;
						aktivierungAusstehend = true;
						Save();
						dbConn.Commit_OBSOLETE();
					}
					catch (Exception)
					{
						dbConn.Rollback_OBSOLETE();
						throw;
					}
				}

				/// <summary>
				/// Writes a single column without a full Save. Only the term "AktPeriode" is
				/// handled; other terms do nothing.
				/// </summary>
				internal void QuickSave(string Term)
				{
					switch (Term)
					{
						case "AktPeriode":
							dbConn.UpdateValues("WiederkehrendeBuchung", "WiederkehrendeBuchungID=" + BuchungID, new Parameter("aktPeriode", aktPeriode));
							break;
					}
				}

				public override void Discard()
				{
					// A record never saved is only marked as deleted. An existing, modified record
					// is reloaded from the database to drop the changes.
					if (IsNew)
					{
						Deleted = true;
						Modified = false;
					}
					if (Modified && !Deleted)
					{
						Load();
						Modified = false;
					}
				}

				public override void Save()
				{
					if (!Editiermodus)
						throw new ZephirIllegalOperationException(Sprachtools.Translate("Datensatz nicht im Editiermodus."));
					if (Deleted)
						throw new ZephirIllegalOperationException(Sprachtools.Translate("Datensatz bereits gelöscht."));
					// Start and end are compared in full, including any time of day.
					if (startDatum > endeDatum)
					{
						throw new ZephirIllegalOperationException(Sprachtools.Translate("Endedatum darf nicht vor Startdatum liegen."));
					}
					aktPeriodeOfs = 0;
					try
					{
						#region Parameter-Liste
						// Missing accounts and IDs are written as 0 or through DbTools.NullSafeID.
						// The stack marker is always stored as Manuell_Buchung, whatever was
						// loaded. The DATEV flag is kept only when the DATEV interface is set to
						// all bookings.
						ParameterArray parlst = new ParameterArray(
							new Parameter("PeriodeID", AktPeriode == null ? DbTools.NullSafeID(0) : AktPeriode.ID),
							new Parameter("SitzungID", DbTools.NullSafeID(SitzungID)),
							new Parameter("Nummer", wiederkehrendeBuchungNummer),
							new Parameter("KontoSoll", KontoSoll == null ? 0 : KontoSoll.KontoNr),
							new Parameter("KontoSollID", DbTools.NullSafeID(KontoSoll == null ? 0 : KontoSoll.ID)),
							new Parameter("KontoHaben", KontoHaben == null ? 0 : KontoHaben.KontoNr),
							new Parameter("KontoHabenID", DbTools.NullSafeID(KontoHaben == null ? 0 : KontoHaben.ID)),
							new Parameter("SammelkontoEK", DbTools.NullSafeID(SammelkontoEK == null ? 0 : SammelkontoEK.ID)),
							new Parameter("SammelkontoVK", DbTools.NullSafeID(SammelkontoVK == null ? 0 : SammelkontoVK.ID)),
							new Parameter("fpBetrag", Betrag),
							new Parameter("SteuerschluesselID1", DbTools.NullSafeID(Steuerschlüssel[0] == null ? 0 : Steuerschlüssel[0].ID)),
							new Parameter("SteuerschluesselID2", Steuerschlüssel[1]),
							new Parameter("SteuerschluesselID3", Steuerschlüssel[2]),
							new Parameter("fpSteuersatz1", Steuersatz[0]),
							new Parameter("fpSteuersatz2", Steuersatz[1]),
							new Parameter("fpSteuersatz3", Steuersatz[2]),
							new Parameter("fpSteuerBetrag1", SteuerBetrag[0]),
							new Parameter("fpSteuerBetrag2", SteuerBetrag[1]),
							new Parameter("fpSteuerBetrag3", SteuerBetrag[2]),
							new Parameter("fpStSchlWert1", StSchlWert[0]),
							new Parameter("fpStSchlWert2", StSchlWert[1]),
							new Parameter("fpStSchlWert3", StSchlWert[2]),
							new Parameter("dateAktDatum", BuchungDatum),
							new Parameter("dateBelegdatum", Belegdatum),
							new Parameter("dateLeistungsDatum", LeistungsDatum),
							new Parameter("aBuchungText", BuchungText),
							new Parameter("aFakturaNotizen", DbConnection.NullsafeString(Fakturahinweis)),
							new Parameter("eAnzahlungsArt", Anzahlungsart),
							new Parameter("eHerkunft", Herkunft),
							new Parameter("aBelegnr1", Belegnummer1),
							new Parameter("aUrsprungsBelegnr1", UrsprungsBelegnummer1),
							new Parameter("aBelegnr2", Belegnummer2),
							new Parameter("eKontoArtSoll", KontoSoll == null ? 0 : KontoSoll.KontoArt.ID),
							new Parameter("eKontoArtHaben", KontoHaben == null ? 0 : KontoHaben.KontoArt.ID),
							new Parameter("eStapelKennzeichen", FiBuModul.Base.StapelKennzeichenTyp.Manuell_Buchung),
							new Parameter("KostenstelleSollID", DbTools.NullSafeID(KSTSollID)),
							new Parameter("KostenstelleHabenID", DbTools.NullSafeID(KSTHabenID)),
							new Parameter("KostentraegerSollID", DbTools.NullSafeID(KTRSollID)),
							new Parameter("KostentraegerHabenID", DbTools.NullSafeID(KTRHabenID)),
							new Parameter("DatevSteuerSchluessel", DatevSchl),
							new Parameter("fpSkonto", SkontoBetrag),
							new Parameter("bDatevAktiv", (fibuParameter.DatevSchnittstelle == FiBuModul.FiBuEinrichtung.DatevSchnittstelle.alleBuchungen ? DatevAktiv : false)),
							new Parameter("bSollbesteuerung", fibuParameter.SollBesteuerung),
							new Parameter("fpKurs", Kurs),
							new Parameter("WaehrungID", Währung),
							new Parameter("baufgeteilt", Aufteilen),
							new Parameter("zahlungsbedingungID", DbTools.NullSafeID(zahlbedingungID)),
							new Parameter("dateFaelligmitSK1", DatumMitSkonto1),
							new Parameter("dateFaelligmitSK2", DatumMitSkonto2),
							new Parameter("dateFaelligohneSK", DatumOhneSkonto),
							new Parameter("eZahlungsart", ZahlungsArt),
							new Parameter("aBezeichnung", Bezeichnung),
							new Parameter("dateStart", StartDatum),
							new Parameter("dateEnde", EndeDatum),
							new Parameter("AnzTageVorherErinnern", anzTageVorherErinnern),
							new Parameter("periodenDauer", PeriodenDauer),
							new Parameter("ePeriodenTyp", PeriodenTyp),
							new Parameter("AktPeriode", AktuellePeriodennummer),
							new Parameter("dateNaechsterTermin", NächsterTermin),
							new Parameter("dateLetzterTermin", LetzterTermin),
							new Parameter("dateNaechsteErinnerung", NächsterErinnerungsTermin),
							new Parameter("bBuchungenAmPeriodenanfangErstellen", BuchungenAmPeriodenanfangErstellen),
							new Parameter("bDatumAktualisieren", Datumaktualisieren),
							new Parameter("bAktiv", Aktiv),
							new Parameter("bAktivierungAusstehend", aktivierungAusstehend),
							new Parameter("BearbeiterID", DbConnection.NullsafeInt(bearbeiterID)));
						#endregion
						// On insert the new ID is taken over and a row locker is created and put
						// into edit mode for it. One visibility entry for the editor replaces the
						// list, and the drawn number is written back to the number series.
						if (IsNew)
						{
							BuchungID = dbConn.InsertValues_ID("WiederkehrendeBuchung", parlst);
							rowVersionInfo = CreateDataRowLocker();
							rowVersionInfo.QueryEditmode();

							//Sichtbarkeit im 1:n Fall anlegen
							UserSichtbarkeiten Sichtbarkeit = new UserSichtbarkeiten(bearbeiterID, BuchungID, Daten.Benutzer.Sichtbarkeitsart.Buchung);
							sichtbarkeiten.Clear();
							sichtbarkeiten.Add(Sichtbarkeit);

							lfdnr.Save(wiederkehrendeBuchungNummer);
							IsNew = false;
						}
						else
						{
							dbConn.UpdateValues("WiederkehrendeBuchung", "WiederkehrendeBuchungID=" + BuchungID, parlst);
						}

						// Split accounts are only saved when the split data passes validation.
						if (SplitdatenValidieren(true, false))
							AufgeteilteKontenSpeichern();

						rowVersionInfo.Modify();
						Modified = false;
					}
					catch (ZephirDuplicateEntryException ex)
					{
						// Rolls back the connection's transaction, such as the one opened by
						// PeriodeAbschließen. A duplicate key is reported as a duplicate booking
						// number.
						dbConn.Rollback_OBSOLETE();
						throw new ZephirDuplicateEntryException(Sprachtools.Translate("Eine wiederkehrende Buchung mit dieser Nummer existiert bereits."), ex);
					}
					catch (Exception exc)
					{
						dbConn.Rollback_OBSOLETE();
						throw exc;
					}
				}

				/// <summary>
				/// Marks the current period as needing release again without saving.
				/// </summary>
				internal void SetAktivierungAusstehend()
				{
					aktivierungAusstehend = true;
				}

				/// <summary>
				/// Setzt die Fälligkeiten der Zahlungsbedingung entsprechend dem angegebenen Belegdatum.
				/// </summary>
				public void ZahlungsbedingungAktualisieren(DateTime Belegdatum)
				{
					if (Zahlungsbedingung != null)
					{
						// When dates are recalculated, skonto due dates fall back to the net days
						// when the matching skonto rate is 0. Otherwise the due dates already
						// stored on this booking are copied into the payment terms.
						if (Datumaktualisieren)
						{
							Zahlungsbedingung.DatumFällig = FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(Belegdatum, Zahlungsbedingung.NettoTage, Zahlungsbedingung.FixeTermine, Zahlungsbedingung.Folgemonat);
							Zahlungsbedingung.DatumSkonto1 = Zahlungsbedingung.SkontoSatz > 0 ? FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(Belegdatum, Zahlungsbedingung.SkontoTage, Zahlungsbedingung.FixeTermine, Zahlungsbedingung.Folgemonat) : FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(Belegdatum, Zahlungsbedingung.NettoTage, Zahlungsbedingung.FixeTermine, Zahlungsbedingung.Folgemonat);
							Zahlungsbedingung.DatumSkonto2 = Zahlungsbedingung.SkontoSatz2 > 0 ? FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(Belegdatum, Zahlungsbedingung.SkontoTage2, Zahlungsbedingung.FixeTermine, Zahlungsbedingung.Folgemonat) : FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(Belegdatum, Zahlungsbedingung.NettoTage, Zahlungsbedingung.FixeTermine, Zahlungsbedingung.Folgemonat);
						}
						else
						{
							Zahlungsbedingung.DatumFällig = DatumOhneSkonto;
							Zahlungsbedingung.DatumSkonto1 = DatumMitSkonto1;
							Zahlungsbedingung.DatumSkonto2 = DatumMitSkonto2;
						}
					}
				}

				/// <summary>
				/// Liefert ein Array aller wiederkehrenden Buchungen, deren Erinnerungstermin abgelaufen ist.
				/// </summary>
				public static WiederkehrendeBuchung[] GetOffeneWiederkehrendeBuchungen(User Bearbeiter)
				{

					// Lists active bookings that are already released, have a next due date and
					// whose reminder date is today or earlier, based on the database server's
					// date.
					DatabaseLibrary.DbConnection DBConn = DatabaseLibrary.DbConnection.Current;

					string naechsteErinnerung = DBConn.Functions.Date.ExpressionString;
					string q = "SELECT DISTINCT w.WiederkehrendeBuchungID FROM wiederkehrendebuchung w LEFT JOIN usersichtbarkeiten u ON u.WiederkehrendeBuchungID = w.WiederkehrendeBuchungID WHERE w.bAktiv>0 AND w.bAktivierungausstehend=0 AND NOT ISNULL(w.dateNaechsterTermin) AND " + naechsteErinnerung + ">=w.dateNaechsteErinnerung";
					if (Bearbeiter != null)
					{
						// With an editor given, only bookings visible to that user qualify, or
						// those whose due date is at least 3 days past. DISTINCT keeps a booking
						// once even when several visibility rows join.
						q += string.Format(" AND (u.UserID={0} OR {1}>=DATE_ADD(w.dateNaechsterTermin,INTERVAL 3 DAY))", Bearbeiter.ID, naechsteErinnerung);
					}

					IList BuchIDs = DBConn.getSingleColumn_Raw(q);

					List<WiederkehrendeBuchung> Buchungen = new List<WiederkehrendeBuchung>();
					foreach (int a in BuchIDs)
					{
						// Each ID is loaded in full. Bookings whose loaded due date is null are
						// dropped.
						WiederkehrendeBuchung AktBuchung = new WiederkehrendeBuchung(Bearbeiter ?? User.Current, a);
						if (AktBuchung.NächsterTermin != null)
						{
							Buchungen.Add(AktBuchung);
						}
					}

					return Buchungen.ToArray();
				}

				/// <summary>
				/// Get Periodennummer (in der Buchung steht die aktuelle Periodennummer)
				/// </summary>
				/// <param name="BuchungID">ID der WiederkehrendenBuchung</param>
				public static int GetPeriodeFromWiederkehrendeBuchung(int BuchungID)
				{
					// IDs below 1 return -1 without querying the database.
					if (BuchungID < 1)
						return -1;

					DbConnection DBConn = DbConnection.Current;
					int read = Convert.ToInt32(DBConn.getScalar(string.Format("SELECT {0} aktPeriode FROM wiederkehrendebuchung WHERE WiederkehrendeBuchungID={1}", DBConn.Functions.SQL_Cache, BuchungID)));
					return read;

				}

			}
		}
	}
}
