/*
 * Models one appointment row of the termine table. The parameterless constructor and the copy
 * constructor (unless told not to) insert a row at once through InsertNew, while the reader and ID
 * constructors fill the object through LoadTermin. Save writes every field back and marks the
 * object as no longer new, and Discard removes rows that are still new. Appointments are linked
 * through OriginTerminID: follow-ups point at an origin row, and Delete detaches them. The static
 * helpers select appointment IDs and build one Termin per ID, and LoadTerminerinnerungen collects
 * the current user's due, unfinished appointments.
 */
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Tools;
using ProjektModul.Aufgaben;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WaWi.Geschäftspartner.TermineControl;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;

namespace PIMModul
{
	public class Termin : IDatensatz, IDatabaseRow, ILockableDatensatz, ITermin, IBenachrichtigung
	{
		/// <summary>
		/// Backing field for OhneUhrzeit. LoadTermin and the constructor's first assignment write
		/// it directly, so they skip the truncation done by the property setter.
		/// </summary>
		private bool ohneUhrzeit;

		/// <summary>
		/// Captured once per instance. Teilnehmer, TerminNochNichtBestätigt and the static methods
		/// read DbConnection.Current at call time instead.
		/// </summary>
		private readonly DbConnection dbConn = DbConnection.Current;
			
		public Anschrift Anschrift { get; private set; }

		public int AbsenderID { get; private set; }

		public bool Deleted { get; private set; }

		/// <summary>
		/// Datenbank-ID.
		/// </summary>
		public int ID { get; private set; }

		public bool Editiermodus => false;

		public bool Erinnerung { get; set; }

		public bool Erledigt { get; set; }

		public bool Folgetermin { get; set; }

		public bool IsNew { get; private set; }

		public bool IstPrivat { get; set; }

		public bool Modified { get; set; }

		public bool OhneUhrzeit
		{
			get
			{
				return ohneUhrzeit;
			}
			set
			{
				// Setting true cuts both times to midnight, so a 14:30 start becomes 00:00 on the
				// same day. Setting false later does not bring the time back.
				if (value)
				{
					TerminBeginn = TerminBeginn.Date;
					TerminEnde = TerminEnde.Date;
				}
				ohneUhrzeit = value;
			}
		}

		public bool Periodisch { get; set; }

		public int AnsprechpartnerID { get; set; }

		public int Anzahltage { get; set; }

		/// <summary>
		/// Bezieht sich auf TERMINE.Aufgabenid.
		/// </summary>
		public int AufgabeID { get; set; }

		public int Dringlichkeit { get; set; }

		public int FahrzeugerinnerungID { get; set; }

		public int UserID { get; set; }

		public int TeilnehmerID { get; set; }

		public string Bemerkungen { get; set; }

		public string Betreff { get; set; }

		public TeilnehmerTyp TeilnehmerTyp { get; set; }

		/// <summary>
		/// Save writes this date part to dateDatum and the full TerminBeginn to dateUhrzeit, so the
		/// database keeps day and time in separate columns.
		/// </summary>
		internal System.DateTime Datum => TerminBeginn.Date;

		public System.DateTime DatumBis => TerminEnde.Date;

		public Priorität Priorität { get; set; }

		public System.DateTime TerminBeginn { get; set; }

		public System.DateTime TerminEnde { get; set; }

		public System.DateTime? TerminErinnerung { get; set; }

		public bool Sound { get; set; }

		public string Teilnehmer
		{
			get
			{
				// An ID of 0 means no participant. Types other than the four handled below also
				// give an empty name.
				if (TeilnehmerID == 0)
				{
					return "";
				}
				TeilnehmerTyp teilnehmerTyp = TeilnehmerTyp;
				if (teilnehmerTyp == TeilnehmerTyp.KundeInteressent || teilnehmerTyp == TeilnehmerTyp.LieferantHersteller)
				{
					return DbConnection.Current.gettext("select ConCat(aFirm1,' ',aFirm2) from kunden where kundenID =" + TeilnehmerID);
				}
				if (teilnehmerTyp == TeilnehmerTyp.Leiharbeiter)
				{
					return DbConnection.Current.gettext("select ConCat(aVName,' ',aName) from leiharbeiter where leiharbID =" + TeilnehmerID);
				}
				if (teilnehmerTyp == TeilnehmerTyp.MitarbeiterBewerber)
				{
					return DbConnection.Current.gettext("select ConCat(aVName,' ',aName) from personal where persID =" + TeilnehmerID);
				}
				return "";
			}
		}

		/// <summary>
		/// Benachrichtigungstyp, wenn es sich beim Termin um eine Erinnerung handelt.
		/// </summary>
		ProjektModul.Aufgaben.Benachrichtigungstyp IBenachrichtigung.Benachrichtigungstyp
		{
			get
			{
				// An unfinished appointment that TerminVerpasst judges as passed gives the
				// missed-appointment reminder type; all others give the plain reminder.
				if (!TerminVerpasst())
				{
					return ProjektModul.Aufgaben.Benachrichtigungstyp.Erinnerung;
				}
				return ProjektModul.Aufgaben.Benachrichtigungstyp.ErinnerungTerminVerpasst;
			}
		}

		/// <summary>
		/// Titel der Benachrichtigung, wenn es sich um eine Erinnerung handelt.
		/// </summary>
		string IBenachrichtigung.Titel => Betreff;

		/// <summary>
		/// Termin der Benachrichtigung.
		/// </summary>
		DateTime IBenachrichtigung.Termin => TerminBeginn;

		public int OriginTerminID { get; set; }

		public bool isVerknüpftTermin => OriginTerminID > 0;

		public List<Termin> VerknüpfteTermine
		{
			get
			{
				List<Termin> list = new List<Termin>();
				// For a follow-up, this selects every row that shares its origin, which includes
				// this appointment itself. For an origin, it selects the rows that point at this
				// ID. Each access queries again and loads each row with its own query.
				var verknüpfteTerminIDs = (OriginTerminID > 0)
					? dbConn.getmore($"SELECT TerminID FROM termine WHERE OriginTerminID={OriginTerminID}")
					: dbConn.getmore($"SELECT TerminID FROM termine WHERE OriginTerminID={ID}");

				foreach (IList terminID in verknüpfteTerminIDs)
					list.Add(new Termin((int)terminID[0]));

				return list;
			}
		}

		/// <summary>
		/// Runs the VerknüpfteTermine query on every read.
		/// </summary>
		public bool isOriginTermin => OriginTerminID == 0 && VerknüpfteTermine.Count > 0;

		public string LoadAbsenderName()
		{
			if (AbsenderID != 0)
			{
				return dbConn.gettext("select CONCAT(aVName,' ',aName) from user where userid = " + AbsenderID);
			}
			return "";
		}

		/// <summary>
		/// Creates the database row right away, so a Termin built here exists in termine before
		/// Save. Discard deletes it while IsNew is still set.
		/// </summary>
		public Termin(User User = null)
		{
			if (User != null)
			{
				UserID = User.ID;
			}
			else
			{
				UserID = WindowsControlLibrary.Benutzerverwaltung.User.Current.ID;
			}
			ohneUhrzeit = false;
			TeilnehmerTyp = TeilnehmerTyp.Kein;
			Priorität = Priorität.Mittel;
			Anschrift = new Anschrift(Save: true);
			// Begin and end are set before OhneUhrzeit = true, so the setter cuts both to
			// midnight. AbsenderID must be set before InsertNew, which writes it.
			TerminBeginn = DbConnection.Current.GetDate();
			TerminEnde = DbConnection.Current.GetDate();
			OhneUhrzeit = true;
			AbsenderID = UserID;
			InsertNew();
		}

		public Termin(IDataReaderEx RD)
		{
			LoadTermin(RD);
		}

		/// <summary>
		/// The copy belongs to the current user, records the source's owner as sender, and starts
		/// with Erledigt cleared. Neither ID nor OriginTerminID is copied. With OhneInsert the
		/// object has no row, and ID stays 0.
		/// </summary>
		public Termin(Termin Termin, bool OhneInsert = false)
		{
			UserID = WindowsControlLibrary.Benutzerverwaltung.User.Current.ID;
			Betreff = Termin.Betreff;
			Bemerkungen = Termin.Bemerkungen;
			Erledigt = false;
			Erinnerung = Termin.Erinnerung;
			Sound = Termin.Sound;
			IstPrivat = Termin.IstPrivat;
			Periodisch = Termin.Periodisch;
			Anzahltage = Termin.Anzahltage;
			TerminBeginn = Termin.TerminBeginn;
			TerminEnde = Termin.TerminEnde;
			TerminErinnerung = Termin.TerminErinnerung;
			// Assigned after begin and end, so an untimed source also truncates the copied times.
			OhneUhrzeit = Termin.OhneUhrzeit;
			TeilnehmerID = Termin.TeilnehmerID;
			TeilnehmerTyp = Termin.TeilnehmerTyp;
			AnsprechpartnerID = Termin.AnsprechpartnerID;
			FahrzeugerinnerungID = Termin.FahrzeugerinnerungID;
			AufgabeID = Termin.AufgabeID;
			Priorität = Termin.Priorität;
			Dringlichkeit = Termin.Dringlichkeit;
			Anschrift = new Anschrift(Termin.Anschrift, Save: true);
			AbsenderID = Termin.UserID;
			if (!OhneInsert)
			{
				InsertNew();
			}
		}

		public Termin(int ID)
		{
			// Throws ZephirRecordNotFoundException when no row matches. The finally block disposes
			// the reader on both the found and the not-found path.
			IDataReaderEx iDataReaderEx = dbConn.getResultReaderEx("SELECT * from termine where TerminID=" + ID);
			try
			{
				if (iDataReaderEx.Read())
				{
					LoadTermin(iDataReaderEx);
					return;
				}
				throw new ZephirRecordNotFoundException("Der Termin konnte nicht gefunden werden!".Translate());
			}
			finally
			{
				iDataReaderEx.Dispose();
			}
		}

		public void Delete()
		{
			try
			{
				dbConn.nonquery("DELETE FROM termine WHERE TerminID=" + ID);
				// After the hard delete, the vehicle reminder is hidden (eAnzeigen = 0) only when
				// the count shows no appointment still references it.
				if (DatensatzToolkit.IsValidID(FahrzeugerinnerungID))
				{
					IList singleColumn = dbConn.getSingleColumn("SELECT COUNT(*) FROM termine WHERE FahrzeugErinnerungID =" + FahrzeugerinnerungID);
					if (singleColumn != null && singleColumn.Count > 0 && Convert.ToInt32(singleColumn[0]) <= 0)
					{
						dbConn.nonquery("UPDATE fahrzeugerinnerung SET eAnzeigen = 0 WHERE FahrzeugErinnerungID =" + FahrzeugerinnerungID);
					}
				}
				// When this is an origin, its follow-ups are detached by clearing OriginTerminID,
				// so none of them points at a removed origin.
				if (OriginTerminID == 0)
				foreach (Termin item in VerknüpfteTermine)
				{
					item.OriginTerminID = 0;
					item.Save();
				}
			}
			catch (ZephirConstraintException)
			{
				// When the delete breaks a constraint, the row is kept and flagged with
				// bDeleted=1, which LoadEinträge and LoadTerminerinnerungen filter out. Other
				// exceptions propagate and leave Deleted false.
				dbConn.nonquery("UPDATE termine SET bDeleted=1 WHERE TerminID=" + ID);
			}
			Deleted = true;
		}

		public void InsertNew()
		{
			// Only owner, address, time flag, priority, links, participant and sender are written
			// here. Subject, notes, dates and flags reach the row only through Save.
			ID = dbConn.InsertValues_ID("termine", new Parameter("UserID", UserID), new Parameter("AnschriftID", Anschrift), new Parameter("bOhneUhrzeit", ohneUhrzeit), new Parameter("ePrioritaet", Priorität.ID), new Parameter("FahrzeugErinnerungID", DbConnection.NullsafeInt(FahrzeugerinnerungID)), new Parameter("dringlichkeit", Dringlichkeit), new Parameter("aufgabenID", DbConnection.NullsafeInt(AufgabeID)), new Parameter("teilnehmerID", DbConnection.NullsafeInt(TeilnehmerID)), new Parameter("eTeilnehmerTyp", TeilnehmerTyp), new Parameter("AbsenderID", AbsenderID));
			Modified = true;
			// Marks the row as unsaved, so Discard will delete it.
			IsNew = true;
		}

		public void LeaveEditmode()
		{
		}

		/// <summary>
		/// Day and time come from separate columns. For example, a dateDatum day combined with
		/// DateUhrzeit 09:15 gives that day at 09:15.
		/// </summary>
		private void LoadTermin(IDataReaderEx RD)
		{
			ID = RD.GetNullsafeInt("Terminid", 0);
			UserID = RD.GetNullsafeInt("UserID", 0);
			Betreff = RD.GetString("aBetreff");
			Bemerkungen = RD.GetString("aBemerkungen");
			TerminBeginn = RD.GetDateTime("dateDatum");
			if (RD.GetNullableDateTime("dateDatumBis").HasValue)
			{
				TerminEnde = RD.GetDateTime("dateDatumBis");
			}
			else
			{
				// A missing end date leaves DateTime.MinValue. A stored end time is then added to
				// that date.
				TerminEnde = default(System.DateTime);
			}
			if (RD.GetZephirDate("DateUhrzeit") != null)
			{
				TerminBeginn = TerminBeginn.Date.Add(RD.GetDateTime("Dateuhrzeit").TimeOfDay);
			}
			if (RD.GetZephirDate("DateUhrzeitEnde") != null)
			{
				TerminEnde = TerminEnde.Date.Add(RD.GetDateTime("Dateuhrzeitende").TimeOfDay);
			}
			TerminErinnerung = RD.GetNullableDateTime("dateErinnerungdatum");
			// A reminder is kept only when both its date and its time are present. Otherwise it
			// becomes null.
			if (RD.GetZephirDate("dateErinnerunguhrzeit") != null && TerminErinnerung.HasValue)
			{
				TerminErinnerung = TerminErinnerung.Value.Date.Add(RD.GetDateTime("dateErinnerunguhrzeit").TimeOfDay);
			}
			else
			{
				TerminErinnerung = null;
			}
			Erledigt = RD.GetBoolean("bErledigt");
			IstPrivat = RD.GetBoolean("bArt");
			Erinnerung = RD.GetBoolean("bErinnerung");
			Sound = RD.GetBoolean("bSound");
			Periodisch = RD.GetBoolean("bperiodisch");
			Anzahltage = RD.GetInt32("anzahltage");
			ohneUhrzeit = RD.GetBoolean("bOhneUhrzeit");
			TeilnehmerID = RD.GetNullsafeInt("teilnehmerID", 0);
			FahrzeugerinnerungID = RD.GetNullsafeInt("FahrzeugErinnerungID", 0);
			AufgabeID = RD.GetNullsafeInt("aufgabenID", 0);
			try
			{
				// An unreadable priority falls back to Niedrig, while new appointments default to
				// Mittel.
				Priorität = Priorität.GetByID(RD.GetInt32("ePrioritaet"));
			}
			catch
			{
				Priorität = Priorität.Niedrig;
			}
			AnsprechpartnerID = RD.GetNullsafeInt("AnsprechpartnerID", 0);
			Dringlichkeit = RD.GetNullsafeInt("dringlichkeit", 0);
			try
			{
				TeilnehmerTyp = TeilnehmerTyp.GetByID(RD.GetInt32("eTeilnehmerTyp"));
				// Manuell is loaded as Kein. The block below then clears AnsprechpartnerID for it
				// as well.
				if (TeilnehmerTyp == TeilnehmerTyp.Manuell)
				{
					TeilnehmerTyp = TeilnehmerTyp.Kein;
				}
			}
			catch
			{
				TeilnehmerTyp = TeilnehmerTyp.Kein;
			}

			if (TeilnehmerTyp == TeilnehmerTyp.Kein)
			{
				AnsprechpartnerID = 0;
			}
			AbsenderID = RD.GetNullsafeInt("AbsenderID", 0);
			// A row without an address gets a new Anschrift, built the same way as in the
			// parameterless constructor.
			if (RD.GetNullsafeInt("AnschriftID", 0) == 0)
			{
				Anschrift = new Anschrift(Save: true);
			}
			else
			{
				Anschrift = Measure.WithOmit(() => new Anschrift(RD.GetNullsafeInt("AnschriftID", 0)));
			}
			OriginTerminID = RD.GetNullsafeInt("OriginTerminID", 0);
		}

		public bool QueryEditmode()
		{
			return false;
		}

		public void Discard()
		{
			// Only a row inserted and never saved is removed. A saved appointment just has its
			// Modified flag cleared.
			if (IsNew)
			{
				Delete();
			}
			Modified = false;
		}

		public void Save()
		{
			// TerminErinnerung is passed for both the reminder date and the reminder time columns,
			// mirroring how LoadTermin rebuilds it from the two. The address is saved after the
			// row.
			dbConn.UpdateValues("termine", "TerminID=" + ID, new Parameter("AnschriftID", Anschrift), new Parameter("UserID", UserID), new Parameter("abetreff", Betreff), new Parameter("abemerkungen", Bemerkungen), new Parameter("berledigt", Erledigt), new Parameter("bArt", IstPrivat), new Parameter("berinnerung", Erinnerung), new Parameter("bsound", Sound), new Parameter("FahrzeugErinnerungID", DbConnection.NullsafeInt(FahrzeugerinnerungID)), new Parameter("dateDatum", Datum), new Parameter("dateDatumBis", DatumBis), new Parameter("dateUhrzeit", TerminBeginn), new Parameter("dateUhrzeitEnde", TerminEnde), new Parameter("dateErinnerungdatum", TerminErinnerung), new Parameter("dateErinnerungUhrzeit", TerminErinnerung), new Parameter("bperiodisch", Periodisch), new Parameter("anzahltage", Anzahltage), new Parameter("bOhneUhrzeit", ohneUhrzeit), new Parameter("ePrioritaet", Priorität.ID), new Parameter("dringlichkeit", Dringlichkeit), new Parameter("aufgabenID", DbConnection.NullsafeInt(AufgabeID)), new Parameter("teilnehmerID", DbConnection.NullsafeInt(TeilnehmerID)), new Parameter("eTeilnehmerTyp", TeilnehmerTyp), new Parameter("AnsprechpartnerID", DbConnection.NullsafeInt(AnsprechpartnerID)), new Parameter("OriginTerminID", DbConnection.NullsafeInt(OriginTerminID)));
			Anschrift.Save();
			IsNew = false;
			Modified = false;
		}

		public void SetModified()
		{
			Modified = true;
		}

		public bool TerminNochNichtBestätigt()
		{
			// True when at least one termineversendung row exists for this ID. A null scalar
			// counts as none.
			object anzahl = DatabaseLibrary.DbConnection.Current.getScalar("SELECT COUNT(*) FROM termineversendung WHERE TerminID=" + ID);
			if (anzahl != null)
			{
				return Convert.ToInt32(anzahl) > 0;
			}
			return false;
		}

		public void AufgabeSetzen(Aufgabe Aufgabe)
		{
			Betreff = Aufgabe.Bezeichnung;
			Bemerkungen = RichTextConverter.ConvertRtfToText(Aufgabe.Beschreibung);
			AufgabeID = Aufgabe.ID;
			// A same-day task with an exact time keeps its start and end. Any other task sets only
			// the begin, from EndeKorrigiert when present or else Start, and leaves TerminEnde
			// unchanged. OhneUhrzeit is assigned after the begin, so a task without an exact time
			// is cut to midnight.
			if (Aufgabe.ExakterZeitpunkt && Aufgabe.Ende.HasValue && Aufgabe.Start.Date == Aufgabe.Ende.Value.Date)
			{
				TerminBeginn = Aufgabe.Start;
				TerminEnde = Aufgabe.Ende.Value;
				OhneUhrzeit = false;
			}
			else
			{
				TerminBeginn = Aufgabe.EndeKorrigiert ?? Aufgabe.Start;
				OhneUhrzeit = !Aufgabe.ExakterZeitpunkt;
			}
			if (Aufgabe.Priorität == AufgabenPriorität.Niedrig)
			{
				Priorität = Priorität.Niedrig;
			}
			else if (Aufgabe.Priorität == AufgabenPriorität.Hoch)
			{
				Priorität = Priorität.Hoch;
			}
			else
			{
				Priorität = Priorität.Mittel;
			}
		}

		public bool TerminVerpasst()
		{
			DateTime jetzt = DatabaseLibrary.DbConnection.Current.GetDateTime();
			// This returns true only for an unfinished appointment where either it is timed and
			// now is past TerminBeginn, or it is untimed and today is after its date. So a timed
			// 10:00 appointment is missed at 10:01, but an untimed one counts as missed only from
			// the next day.
			if (Erledigt || (!(jetzt > TerminBeginn) || OhneUhrzeit) && (!(jetzt.Date > Datum) || !OhneUhrzeit))
			{
				return false;
			}
			return true;
		}

		public static ITermin[] GeschäftspartnerTermine(int GeschäftspartnerID, ZephirDate Von, ZephirDate Bis)
		{
			// A null Von or Bis leaves that side of the date range open. Only customer and
			// supplier participant types match.
			string sql = "SELECT terminID FROM termine WHERE (eTeilnehmerTyp = " + TeilnehmerTyp.KundeInteressent.ID + " OR eTeilnehmerTyp = " + TeilnehmerTyp.LieferantHersteller.ID + ") AND TeilnehmerID=" + GeschäftspartnerID;
			if (Von != null)
			{
				sql = sql + " AND dateDatum>=" + DbTools.ValueToDBValue(Von.Datum);
			}
			if (Bis != null)
			{
				sql = sql + " AND dateDatum<=" + DbTools.ValueToDBValue(Bis.Datum);
			}
			sql += " ORDER BY dateDatum, bOhneUhrzeit DESC, dateuhrzeit, ePrioritaet";
			List<int> terminIDs = DatabaseLibrary.DbConnection.Current.getSingleColumn_Int32(sql);
			List<Termin> termine = new List<Termin>();
			foreach (int terminID in terminIDs)
			{
				termine.Add(new Termin(terminID));
			}
			return termine.ToArray();
		}

		public static void TerminErstellen(string Betreff, DateTime Datum, string Beschreibung, int ErinnerungID)
		{
			// The parameterless constructor runs first and inserts a row for the current user. The
			// initializer then fills the fields, and Save writes them into that row. OhneUhrzeit =
			// false keeps the given time of day.
			new Termin
			{
				Betreff = Betreff,
				Bemerkungen = Beschreibung,
				IstPrivat = false,
				TerminBeginn = Datum,
				TerminEnde = Datum,
				OhneUhrzeit = false,
				Erinnerung = false,
				FahrzeugerinnerungID = ErinnerungID
			}.Save();
		}

		public static List<ITermin> AufgabenTermine(List<int> AufgabenIDs, DateTime? Von, DateTime? Bis)
		{
			// Each ID is loaded through the ID constructor, one query per appointment. A missing
			// Von or Bis leaves that bound open.
			string sql = "SELECT terminID FROM termine WHERE AufgabenID IN(" + string.Join(",", AufgabenIDs) + ")";
			if (Von.HasValue)
			{
				sql = sql + " AND dateDatum>=" + DbTools.ValueToDBValue(Von);
			}
			if (Bis.HasValue)
			{
				sql = sql + " AND dateDatum<=" + DbTools.ValueToDBValue(Bis);
			}
			sql += " ORDER BY dateDatum, bOhneUhrzeit DESC, dateuhrzeit, ePrioritaet";
			return DatabaseLibrary.DbConnection.Current.getSingleColumn_Int32(sql).Select((int s) => new Termin(s) as ITermin).ToList();
		}

		public static List<Termin> LoadTerminerinnerungen()
		{
			List<Termin> list = new List<Termin>();
			DbConnection current = DbConnection.Current;
			try
			{
				// Terminal users never receive reminders.
				if (User.Current.Benutzertyp.IsTerminalUser)
				{
					return new List<Termin>();
				}
				// These are database expressions for the current date and time. They are embedded
				// in the SQL, so due checks use the database clock rather than the local one.
				string expressionString = current.Functions.Date.ExpressionString;
				string expressionString2 = current.Functions.Time.ExpressionString;
				_ = current.Functions.DateAndTime.ExpressionString;
				current.EnableExceptions();
				current.GetDateTime();
				// Unfinished appointments without a reminder are due if their day is past, or if
				// they fall on today and are either untimed or timed earlier than now.
				// Appointments with a reminder are due once the reminder date is past, or once it
				// is today with an earlier time.
				string sql = " SELECT * FROM termine WHERE bDeleted=0 AND UserID=" + User.Current.UserID + " AND bErledigt=0 AND (    (bErinnerung=0 AND dateDatum<" + expressionString + ") OR (bErinnerung=0 AND dateDatum=" + expressionString + " AND bOhneUhrzeit=0 AND dateUhrzeit<" + expressionString2 + ") OR (bErinnerung=0 AND dateDatum=" + expressionString + " AND bOhneUhrzeit=1) OR (bErinnerung=1 AND dateErinnerungDatum<" + expressionString + ") OR (bErinnerung=1 AND dateErinnerungDatum=" + expressionString + " AND dateErinnerungUhrzeit<" + expressionString2 + ")) ORDER BY dateErinnerungDatum, dateErinnerungUhrzeit";
				using (IDataReaderEx iDataReaderEx = Measure.WithOmit(() => current.getResultReaderEx(sql)))
				{
					while (iDataReaderEx.Read())
					{
						list.Add(new Termin(iDataReaderEx));
					}
				}
			}
			catch (ZephirTableNotLockedException)
			{
			}
			catch (Exception exc)
			{
				VerweisManager.SendException(exc);
			}
			return list;
		}
	}
}
