/*
 * Loads, creates and deletes dunning records. Mahnung is one row of gedrucktemahn, and OPMahnung
 * is one row of opmahnungzuordnung linking it to an open item. Creating a Mahnung inserts the
 * header row, writes an OPMahnung snapshot for each listed item flagged Mahnen, then moves those
 * items to the new stage, all in one transaction. Deleting walks the linked OPMahnung rows,
 * restores each item's stage and last dunning date from its snapshot, decides again whether the
 * item belongs on the suggestion list, and removes the link rows and then the header. Both classes
 * take their connection from the passed User.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Belege.Base;
using WaWi.Geschäftspartner.Ansprechpartner;
using WindowsControlLibrary;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.ZephirEinrichtung;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using ReWeModul.Buchung.Data;

namespace ReWeModul.Mahnwesen
{
	/// <summary>
	/// Wraps one gedrucktemahn row. One constructor reads an existing row by ID; the other builds
	/// and stores a new one from a MahnVorschlag.
	/// </summary>
	public class Mahnung
	{
		private DbConnection dbConn;
		private User user;
		private Anschrift anschrift;
		private WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner ansp;
		private DateTime datumLtzBuch;
		private DateTime datumMahnung;
		private DateTime datumZahlungsziel;
		/// <summary>
		/// Filled from getSingleColumn after loading or creating. Delete enumerates its elements as
		/// strings and parses each with int.Parse.
		/// </summary>
		private IList opMahnIDList = new ArrayList();
		/// <summary>
		/// Holds the caller's list after creation; otherwise OPIDList fills it from the database on
		/// first access.
		/// </summary>
		private List<int> opIDList = new List<int>();
		public bool Seitenumbruch;
		private decimal betragM;
		private decimal gebuehrM;
		private decimal zinsenM;
		private int anschriftID;
		private int anspID;
		private int anzahlOP;
		private int kundenID;
		private int mahnStufe;
		private int mahnungID;
		public int SprachID;
		private string firmenname;
		private string mahnStufenText;
		private string mahnText;
		public string Sprachkürzelcsv;

		/// <summary>
		/// Throws ApplicationException when no row matches the ID. AnspID and AnschriftID become 0
		/// when the column is null, so the lazy Ansprechpartner and Anschrift getters have nothing
		/// to load.
		/// </summary>
		public Mahnung(User User, int MahnungID)
		{
			user = User;
			dbConn = user.Datenbankverbindung;
			mahnungID = MahnungID;
			using (var reader = dbConn.getResultReaderEx("SELECT * FROM gedrucktemahn WHERE MahnungID=" + mahnungID.ToString()))
			{
				if (!reader.Read())
					throw new System.ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Mahnung konnte nicht gefunden werden."));
				kundenID = reader.GetInt32("KundenID");
				datumLtzBuch = reader.GetDateTime("dateLtzBuch");
				datumMahnung = reader.GetDateTime("dateMahnung");
				datumZahlungsziel = reader.GetDateTime("dateZahlungsziel");
				betragM = reader.GetDecimal("fpBetragM");
				zinsenM = reader.GetDecimal("fpZinsenM");
				gebuehrM = reader.GetDecimal("fpGebuehrM");
				anspID = reader.GetNullsafeInt("AnspID", 0);
				anschriftID = reader.GetNullsafeInt("AnschriftID", 0);
				mahnStufe = reader.GetInt32("Mahnstufe");
				anzahlOP = reader.GetInt32("AnzahlOP");
				firmenname = reader.GetString("aFirma");
				mahnText = reader.GetString("aText");
				Seitenumbruch = reader.GetBoolean("bSeitenumbruch");
			}
			// MahnstufentextSetzen writes the stage's default text; the reminder keeps its stored text.
			string text = mahnText;
			// This needs mahnStufe and anschriftID already read, because it builds the stage from
			// MahnStufe and reads Anschrift.LandID. As a side effect it also sets SprachID and
			// Sprachkürzelcsv.
			MahnstufentextSetzen();
			mahnText = text;
			// OPIDList is left empty here, so its getter queries the link rows when first read.
			opMahnIDList = dbConn.getSingleColumn("SELECT OPMahnungID FROM opmahnungzuordnung WHERE MahnungID=" + mahnungID.ToString());
		}

		/// <summary>
		/// MahnstufentextSetzen is not called here. SprachID and Sprachkürzelcsv keep their
		/// defaults, and both texts come straight from the suggestion.
		/// </summary>
		public Mahnung(User User, MahnVorschlag MahnVorschlag, List<int> List)
		{
			user = User;
			dbConn = user.Datenbankverbindung;
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				// The address is built from the suggestion's address object, so Anschrift returns
				// this instance and never reloads by ID.
				anschrift = new Anschrift(MahnVorschlag.Anschrift, true);
				anspID = MahnVorschlag.Ansprechpartner == null ? 0 : MahnVorschlag.Ansprechpartner.ID;
				anzahlOP = MahnVorschlag.AnzahlOPs;
				betragM = MahnVorschlag.BetragOPs;
				datumLtzBuch = MahnVorschlag.DatumLtzBuch;
				datumMahnung = MahnVorschlag.DatumAktMahn;
				datumZahlungsziel = MahnVorschlag.DatumZahlungsziel;
				firmenname = MahnVorschlag.Firmenname;
				gebuehrM = MahnVorschlag.Gebühr;
				kundenID = MahnVorschlag.Firma.ID;
				mahnStufe = MahnVorschlag.MahnStufe;
				zinsenM = MahnVorschlag.ZinsenOPs;
				mahnText = MahnVorschlag.MahnText;
				mahnStufenText = MahnVorschlag.MahnStufenText;
				Seitenumbruch = MahnVorschlag.Seitenumbruch;
				// The generated MahnungID must exist before any OPMahnung row is written, because
				// each link row stores Mahnung.MahnungID. Ansprechpartner and Anschrift are passed
				// as objects, and Ansprechpartner is loaded lazily from anspID.
				mahnungID = dbConn.InsertValues_ID("gedrucktemahn",
					new Parameter("KundenID", KundenID),
					new Parameter("aFirma", Firmenname),
					new Parameter("dateMahnung", DatumMahnung),
					new Parameter("dateZahlungsziel", DatumZahlungsziel),
					new Parameter("AnspID", Ansprechpartner),
					new Parameter("AnschriftID", Anschrift),
					new Parameter("Mahnstufe", MahnStufe),
					new Parameter("fpBetragM", BetragM),
					new Parameter("fpZinsenM", ZinsenM),
					new Parameter("AnzahlOP", AnzahlOP),
					new Parameter("fpGebuehrM", GebuehrM),
					new Parameter("aText", mahnText),
					new Parameter("dateLtzBuch", DatumLtzBuch),
					new Parameter("bSeitenumbruch", Seitenumbruch)
				);
				opIDList = List;
				// IDs whose item has Mahnen false get no link row and no stage change. AnzahlOP,
				// taken from the suggestion, can therefore exceed the number of linked rows.
				foreach (int iD in opIDList)
				{
					OffenePosten op = new OffenePosten(user, iD);
					if (op.Mahnen)
					{
						op.QueryEditmode();
						// The snapshot is written before the stage and date below are changed. The
						// link row therefore keeps the item's previous stage and last dunning
						// date, which Delete later restores.
						new OPMahnung(user, this, op);
						// The stage is set to the current stage number of the suggestion, not
						// increased by one.
						op.MahnStufe = MahnVorschlag.AktMahnStufe.MahnStufeNr;
						op.DatumLtzMahn = new ZephirDate(dbConn.GetDate());
						op.MahnVorschlag = false; //für MahnVorschlagsliste
						op.Save();
						op.LeaveEditmode();
					}
				}
				dbConn.Commit_OBSOLETE();
				// Read after the commit so the list holds the OPMahnungIDs just inserted by the
				// loop.
				opMahnIDList = dbConn.getSingleColumn("SELECT OPMahnungID FROM opmahnungzuordnung WHERE MahnungID=" + mahnungID.ToString());
			}
			catch (Exception ex)
			{
				// Any failure, including one from an OffenePosten save, rolls back the header
				// insert and every link row.
				dbConn.Rollback_OBSOLETE();
				throw ex;
			}
		}

		public List<int> OPIDList
		{
			get
			{
				// The query runs through DbConnection.Current, not dbConn. When no link rows exist
				// the list stays empty, and every later access queries again.
				if (opIDList.Count == 0)
				{
					IList list = DbConnection.Current.getSingleColumn("SELECT OPID FROM opmahnungzuordnung WHERE MahnungID=" + mahnungID.ToString());
					if (list != null && list.Count > 0)
					{
						foreach (object opID in list)
						{
							opIDList.Add(Convert.ToInt32(opID));
						}
					}
				}
				return opIDList;
			}
		}

		public IList OPMahnIDList
		{
			get
			{
				return opMahnIDList;
			}
		}

		/// <summary>Liefert ein Ansprechpartner-Objekt für die Mahnung.</summary>
		/// <returns>Gibt ein Ansprechpartner-Objekt zurück; wenn keine Ansprechpartner-ID für die Mahnung angegeben wurde, dann null.</returns>
		public WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner Ansprechpartner
		{
			get
			{
				// Loaded once and cached. It stays null while anspID is not a valid ID.
				if (ansp == null && DatensatzToolkit.IsValidID(anspID))
				{
					ansp = new WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner(user, anspID);
				}
				return ansp;
			}
		}

		/// <summary>Liefert ein Anschrift-Objekt für die Mahnung.</summary>
		/// <returns>Gibt ein Anschrift-Objekt zurück; wenn keine Anschrift-ID für die Mahnung angegeben wurde, dann null.</returns>
		public Anschrift Anschrift
		{
			get
			{
				// Reloaded by ID only for reminders read from the database; the creating
				// constructor has already set the field.
				if (anschrift == null && DatensatzToolkit.IsValidID(anschriftID))
				{
					anschrift = new Anschrift(anschriftID, null);
				}
				return anschrift;
			}
		}

		/// <summary>Liefert das Datum der letzten Buchung der Mahnwesen-Firma.</summary>
		public System.DateTime DatumLtzBuch
		{
			get
			{
				return datumLtzBuch;
			}
		}

		/// <summary>Liefert das Datum der Mahnung.</summary>
		public System.DateTime DatumMahnung
		{
			get
			{
				return datumMahnung;
			}
		}

		/// <summary>Liefert das Datum des Zahlungsziels.</summary>
		public System.DateTime DatumZahlungsziel
		{
			get
			{
				return datumZahlungsziel;
			}
		}

		/// <summary>Gibt das Datum der letzten Mahnung der Firma zurück.</summary>
		/// <returns>ZephirDate-Objekt.</returns>
		public ZephirDate DatumLtzMahn
		{
			get
			{
				// Queried on every access, not cached. It covers all open items of this customer
				// with a stage above 0, not only the items of this reminder.
				object datum = dbConn.getScalar("SELECT MAX(dateLtzMahn) FROM offene_posten WHERE Mahnstufe>0 AND KundenID=" + KundenID.ToString());
				if (datum != null)
				{
					return new ZephirDate(Convert.ToDateTime(datum));
				}
				return null;
			}
		}

		/// <summary>Liefert den gesamten Betrag der Mahnung.</summary>
		public decimal BetragM
		{
			get
			{
				return betragM;
			}
		}

		/// <summary>Liefert die Gebühr der Mahnung.</summary>
		public decimal GebuehrM
		{
			get
			{
				return gebuehrM;
			}
		}

		/// <summary>Liefert die gesamten Zinsen der Mahnung.</summary>
		public decimal ZinsenM
		{
			get
			{
				return zinsenM;
			}
		}

		/// <summary> Anzahl der gemahnten Offenen Posten. </summary>
		public int AnzahlOP
		{
			get
			{
				return anzahlOP;
			}
		}

		/// <summary>Liefert die GeschäftspartnerID (des Auftraggebers) der Mahnung.</summary>
		public int KundenID
		{
			get
			{
				return kundenID;
			}
		}

		/// <summary>Gibt die letzte Mahnstufe der Firma zurück.</summary>
		/// <returns>0...kein OP wurde gemahnt.</returns>
		public int LtzMahnStufe
		{
			get
			{
				// Settled items are excluded. The result is the highest stage among the customer's
				// remaining items.
				object mahnstufe = dbConn.getScalar("SELECT MAX(Mahnstufe) FROM offene_posten WHERE KundenID=" + KundenID.ToString() + " AND eStatus<>" + ((int)OPStatus.ausgeglichen).ToString());
				if (mahnstufe != null)
				{
					return Convert.ToInt32(mahnstufe);
				}
				return 0;
			}
		}

		/// <summary>Liefert die Mahnstufe der Mahnung.</summary>
		public int MahnStufe
		{
			get
			{
				return mahnStufe;
			}
		}

		/// <summary>Liefert die MahnungID der Mahnung.</summary>
		public int MahnungID
		{
			get
			{
				return mahnungID;
			}
		}

		/// <summary>Liefert den Firmennamen der Mahnung.</summary>
		public string Firmenname
		{
			get
			{
				return firmenname;
			}
		}

		/// <summary>Liefert ein Mahnstufenfeld der Mahnung.</summary>
		public string MahnStufenText
		{
			get
			{
				// Rich text is converted to plain text on read only; the setter stores the value
				// unchanged.
				if (RichTextConverter.IsRichText(mahnStufenText))
					return RichTextConverter.ConvertRtfToText(mahnStufenText);
				else
					return mahnStufenText;
			}
			set
			{
				mahnStufenText = value;
			}
		}

		/// <summary>Liefert den individuellen Mahntext der Mahnung.</summary>
		public string MahnText
		{
			get
			{
				return mahnText;
			}
			set
			{
				mahnText = value;
			}
		}

		/// <summary>
		/// Löscht die Mahnungezeugenden Mahnungen.
		/// </summary>
		/// <param name="MahnstufeVerringern">true, wenn OP Mahnstufe verringert werden soll nur  möglich wenn  Datum MahnLtz = der zu löschenden Mahnung</param>
		public void Delete(bool MahnstufeVerringern)
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				Anschrift.Delete();
				int mahnstufe;
				int kulanztage;
				FiBuParameter pfParam = FiBuParameter.GetFibuParameter(user);
				foreach (string id in opMahnIDList)
				{
					OPMahnung opm = new OPMahnung(user, int.Parse(id));
					OffenePosten op = new OffenePosten(user, opm.opID);
					// Grace days start from the partner's MTag1. When that is 0, the stage-1
					// parameter from FiBuParameter is used instead.
					kulanztage = op.Geschäftspartner.MTag1 == 0 ? pfParam.MahnStufe1.Kulanztage : op.Geschäftspartner.MTag1;
					op.QueryEditmode();
					// Restores the snapshot's last dunning date and marks the item for dunning
					// again.
					op.DatumLtzMahn = opm.DatumLtzMahnOP;
					op.Mahnen = true;
					mahnstufe = opm.MahnstufeOP;
					// Works on the snapshot stage. A snapshot of 2 becomes 1 when
					// MahnstufeVerringern is true and stays 2 otherwise; stage 0 is never lowered.
					if (MahnstufeVerringern && mahnstufe > 0)
					{
						mahnstufe--;
					}
					op.MahnStufe = mahnstufe;
					//Mahnvorschlagsliste für jede nicht mehr gemahnte OP aktualisieren
					DateTime aktDatum = user.Datenbankverbindung.GetDate();
					// Example: DatumOhneSkonto of 1 March and 7 grace days give a due date of 9
					// March. Before that date the item is taken off the suggestion list.
					DateTime faellig = op.DatumOhneSkonto.Datum.AddDays(kulanztage + 1);
					op.MahnVorschlag = true;
					if (aktDatum >= faellig)
					{
						ZephirDate mahnDatum = op.DatumLtzMahn;
						// The restored stage picks the grace days for the next step: 1 uses MTag2
						// or the stage-2 parameter, 2 uses MTag3 or the stage-3 parameter, and 3
						// or higher uses MahnRhyt or MahnRhythmus. In each case a partner value of
						// 0 falls back to the parameter.
						switch (op.MahnStufe)
						{
							case 0:
								// At stage 0 with no last dunning date the item is not suggested.
								// Otherwise the date is reset to DatumOhneSkonto and also written
								// directly with an UPDATE.
								if (op.DatumLtzMahn == null)
								{
									op.MahnVorschlag = false;
								}
								else
								{
									op.DatumLtzMahn = op.DatumOhneSkonto;
									user.Datenbankverbindung.nonquery("UPDATE offene_posten SET dateLtzMahn=" + DbTools.DateToDBValue(op.DatumLtzMahn) + " WHERE OPID=" + op.ID.ToString());
								}
								break;
							case 1:
								kulanztage = op.Geschäftspartner.MTag2 == 0 ? pfParam.MahnStufe2.Kulanztage : op.Geschäftspartner.MTag2;
								if (mahnDatum == null)
								{
									mahnDatum = op.DatumOhneSkonto;
								}
								// Example: last dunning on 10 March and 14 grace days mean the
								// item is suggested from 25 March on.
								op.MahnVorschlag = (aktDatum >= mahnDatum.Datum.AddDays(kulanztage + 1));
								break;
							case 2:
								kulanztage = op.Geschäftspartner.MTag3 == 0 ? pfParam.MahnStufe3.Kulanztage : op.Geschäftspartner.MTag3;
								if (mahnDatum == null)
								{
									mahnDatum = op.DatumOhneSkonto;
								}
								op.MahnVorschlag = (aktDatum >= mahnDatum.Datum.AddDays(kulanztage + 1));
								break;
							default:
								kulanztage = op.Geschäftspartner.MahnRhyt == 0 ? (pfParam.MahnRhythmus) : op.Geschäftspartner.MahnRhyt;
								if (mahnDatum == null)
								{
									mahnDatum = op.DatumOhneSkonto;
								}
								op.MahnVorschlag = (aktDatum >= mahnDatum.Datum.AddDays(kulanztage + 1));
								break;
						}
					}
					else
					{
						op.MahnVorschlag = false;
					}
					// Throws when the item has a link row with a higher stage. The catch then
					// rolls back every change made so far.
					opm.Delete();
					//OP auf MahnVorschlagsliste eintragen!!
					op.Save();
					op.LeaveEditmode();
				}
				// The header row is removed only after all its link rows are gone.
				dbConn.nonquery("DELETE FROM gedrucktemahn WHERE MahnungID=" + mahnungID.ToString());
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw ex;
			}
		}

		/// <summary>Holt den eigentl. Mahnstufentext.</summary>
		private void MahnstufentextSetzen()
		{
			// The stage object supplies both texts. The language comes from the address country
			// and the contact's language data, with 0 or empty values when there is no contact.
			MahnStufe mahnStufe = new MahnStufe(user, MahnStufe);
			SprachID = 0;
			mahnStufenText = "";
			mahnText = "";
			SprachID = Sprache.SpracheSuchen(Anschrift.LandID, (Ansprechpartner == null ? 0 : Ansprechpartner.SprachID), (Ansprechpartner == null ? "" : Ansprechpartner.Sprachkürzeliso), null, true, false);
			bool passend;
			mahnStufenText = Belege.SprachTextHolen(mahnStufe.MahnstufenText, SprachID, (Ansprechpartner == null ? "" : Ansprechpartner.Sprachkürzeliso), (Ansprechpartner == null ? "" : Ansprechpartner.Sprachkürzelcsv), out passend);
			mahnText = Belege.SprachTextHolen(mahnStufe.MahnText, SprachID, (Ansprechpartner == null ? "" : Ansprechpartner.Sprachkürzeliso), (Ansprechpartner == null ? "" : Ansprechpartner.Sprachkürzelcsv), out passend);
			// Takes the culture names stored for the chosen language. When they are empty, the
			// current user's language setting is used instead.
			string cultures = dbConn.gettext("SELECT csvDefaultCultureNames FROM sprache WHERE glSprachID =" + SprachID.ToString());
			// wenn kein LandesSpracheingestellt werden ist die Sprachausgabe der Mahnung via Userlanguage aber wird bereits für die Texte beachtet
			if (!string.IsNullOrEmpty(cultures))
			{
				Sprachkürzelcsv = cultures;
			}
			else
			{
				Sprachkürzelcsv = WindowsControlLibrary.Benutzerverwaltung.User.Current.Sprache.CSVkürzel;
			}
		}

	}


	/// <summary>
	/// Snapshot of one open item at the moment it was dunned. It stores the stage, last dunning
	/// date, amounts and document data as they were then.
	/// </summary>
	public class OPMahnung
	{
		public GeschäftspartnerTyp typ;
		private DbConnection dbConn;
		private User user;
		public DateTime BelegDatum;
		public ZephirDate DatumLtzMahnOP;
		public DateTime DatumFaelligohneSK;
		public OPTyp OPtyp;
		public bool isnew;
		public decimal BetragOP;
		public decimal ZinsenOP;
		public int MahnstufeOP;
		public int MahnungID;
		/// <summary>ReadOnly: Liefert die ID des offenen Postens.</summary>
		public readonly int opID;
		private int opMahnungID;
		public string BuchBelegNr;
		/// <summary>Status</summary>
		public string eStatus;

		/// <summary>
		/// Throws ApplicationException when no link row has this ID. MahnungID becomes 0 when the
		/// column is null.
		/// </summary>
		public OPMahnung(User User, int OPMahnID)
		{
			user = User;
			dbConn = user.Datenbankverbindung;
			opMahnungID = OPMahnID;
			using (var reader = dbConn.getResultReaderEx("SELECT * FROM opmahnungzuordnung WHERE opMahnungID=" + opMahnungID.ToString()))
			{
				if (!reader.Read())
					throw new System.ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die OP-Mahnung konnte nicht gefunden werden."));
				opID = reader.GetInt32("OPID");
				OPtyp = OPTyp.GetByID(reader.GetInt32("eOPTyp"));
				MahnungID = reader.GetNullsafeInt("MahnungID", 0);
				BelegDatum = reader.GetDateTime("dateBelegDatum");
				BuchBelegNr = reader.GetString("aBuchBelegNr");
				DatumFaelligohneSK = reader.GetDateTime("dateFaelligohneSK");
				DatumLtzMahnOP = reader.GetZephirDate("dateLtzMahnOP");
				MahnstufeOP = reader.GetInt32("MahnstufeOP");
				BetragOP = reader.GetDecimal("fpBetragOP");
				ZinsenOP = reader.GetDecimal("fpZinsenOP");
			}
		}

		/// <summary>
		/// The ID comes from NextAvailableID before the insert. This constructor sets only
		/// opMahnungID, so opID and the public fields keep their defaults.
		/// </summary>
		public OPMahnung(User User, Mahnung Mahnung, OffenePosten OP)
		{
			user = User;
			dbConn = user.Datenbankverbindung;
			opMahnungID = dbConn.NextAvailableID("OPMahnungZuordnung", "OPMahnungID");
			// Amounts are converted with OP.Kurs and rounded, and the open amount is stored
			// negated. Example: Restbetrag -100 with Kurs 1.1 gives fpBetragOP of Round(110).
			dbConn.InsertValues("OPMahnungZuordnung",
				new Parameter("OPMahnungID", opMahnungID),
				new Parameter("MahnungID", Mahnung.MahnungID),
				new Parameter("OPID", OP.ID),
				new Parameter("eOPTyp", OP.OffenerPostenTyp),
				new Parameter("eZahlungsart", OP.ZahlungsArt),
				new Parameter("dateFaelligohneSK", OP.DatumOhneSkonto),
				new Parameter("aBuchBelegNr", OP.BelegNr1),
				new Parameter("dateBelegdatum", OP.DatumBeleg),
				new Parameter("dateLtzMahnOP", OP.DatumLtzMahn),
				new Parameter("MahnStufeOP", OP.MahnStufe),
				new Parameter("fpZinsenOP", FMath.Round(OP.Zinsen * OP.Kurs)),
				new Parameter("fpBetragOP", FMath.Round(-OP.Restbetrag * OP.Kurs))
			);
		}

		/// <summary>ReadOnly: Liefert die OPMahnungID.</summary>
		public int ID
		{
			get
			{
				return opMahnungID;
			}
		}

		/// <summary>
		/// Löscht den Datensatz
		/// </summary>
		public void Delete()
		{
			// IFNULL yields 0 when the item has no link rows.
			object oMax = dbConn.getScalar("SELECT IFNULL(MAX(MahnStufeOP),0) FROM opmahnungzuordnung WHERE OPID=" + opID.ToString());
			int maxMahnStufOP = Convert.ToInt32(oMax);
			// Only the row holding the item's highest stage may be deleted. Example: with rows at
			// stages 1 and 2, deleting the stage-1 row throws and deleting the stage-2 row
			// succeeds.
			if (MahnstufeOP == (maxMahnStufOP))
			{
				dbConn.nonquery("DELETE FROM opmahnungzuordnung WHERE OPMahnungID=" + opMahnungID.ToString());
			}
			else
			{
				throw new System.ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Mahnung darf nicht gelöscht werden.\nEs gibt eine spätere Mahnung."));
			}
		}

	}

}
