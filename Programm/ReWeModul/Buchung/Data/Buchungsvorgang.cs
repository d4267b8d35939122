/*
 * Represents one posting line of a ledger booking: it either loads an existing row from the
 * buchungsvorgang table, or inserts a new row and posts its amount to the account at once. The
 * loading constructor fills every field from the row. The posting constructors check their inputs,
 * work out the tax rate from the given tax keys, assign a running number, insert the row and then
 * book the amount as turnover or as a balance carried forward. Reversal, cost-centre cleanup,
 * deletion with renumbering and text updates all work on the key held in ID, so they assume a row
 * that is already stored.
 */
using System;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;
using FiBuModul.Base;
using FiBuModul.Steuerschlüssel;
using FiBuModul.Kostenstelle;
using FiBuModul.Sachkonto;
using FiBuModul.Buchungsperiode;

namespace ReWeModul.Buchung.Data
{
	/// <summary>
	/// One instance stands for one stored line, and ID holds its database key once it is loaded or
	/// inserted.
	/// </summary>
	public class Buchungsvorgang
	{
		#region Private Klassenvariablen
		/// <summary>
		/// Set from the user's connection by the loading constructors, but from
		/// DbConnection.Current by the posting constructor; the later update and delete methods run
		/// on this field.
		/// </summary>
		private DbConnection dbConn;
		private User user;
		private int buchungsVorgangID;
		private string belegnummer1 = "";
		private string belegnummer2 = "";
		/// <summary>
		/// Running number of the line within its fiscal year; the Nummer property parses its text,
		/// and the posting constructor writes it into the Nummer column.
		/// </summary>
		public LaufendeNummer nummer;
		private int buchungID;
		private int kontoID;
		private int gegenKontoID;
		/// <summary>
		/// Account numbers go with the IDs above: Konto and GegenKonto look up a Sachkonto by its
		/// ID and every other account kind by its number.
		/// </summary>
		private int kontonr;
		private int gegenKontonr;
		private KontoArt kontoArtKonto;
		private KontoArt kontoArtGKonto;
		private int stSchlID;
		/// <summary>
		/// The three withholding-tax IDs are kept in step with the cached key objects below by
		/// their property setters, and each getter uses its ID for lazy loading.
		/// </summary>
		private int qStGewinnID;// Quellensteuer
		private int qStMwStID;// Quellensteuer
		private int qStGwStID;// Quellensteuer
		private FiBuModul.Steuerschlüssel.Steuerschlüssel stSchl;
		private FiBuModul.Steuerschlüssel.Steuerschlüssel qStGewinn; // Quellensteuer
		private FiBuModul.Steuerschlüssel.Steuerschlüssel qStGwSt; // Quellensteuer
		private FiBuModul.Steuerschlüssel.Steuerschlüssel qStMwSt; // Quellensteuer
		/// <summary>
		/// Several setters overwrite this field, so the last non-null tax key assigned decides the
		/// rate unless it is set afterwards.
		/// </summary>
		private decimal steuersatz;
		private decimal umsatzHaben;
		private decimal umsatzSoll;
		private int kstID;
		private int ktrID;
		private int ortID;
		private int urBelegID;
		private int kassenbelegID;
		private string buchungText;
		private string ortName;

		#endregion

		#region Eigenschaften
		//Eigenschaft (Read Only) - Öffentliche Zugriffsmethoden "Get" sowie benutzerdefinierte Methoden
		//Eigenschaft (WriteOnly) - Öffentliche Zugriffsmethoden "Set" sowie benutzerdefinierte Methoden
		//Eigenschaft (ReadWrite) - Öffentliche Zugriffsmethoden "Get", "Set" sowie benutzerdefinierte Methoden
		//"get"-Methode & "set"-Methode sind sinnvoll,benutzerdefinierteMethoden() nicht wirklich erforderlich
		#region QuellensteuerGewinn
		/// <summary>
		/// QuellensteuerGewinn
		/// </summary>
		public FiBuModul.Steuerschlüssel.Steuerschlüssel QStGewinn
		{
			// Loads the key on first access only when a valid ID is stored; with no valid ID the
			// getter returns null.
			get
			{
				if (qStGewinn == null && DatensatzToolkit.IsValidID(qStGewinnID))
					qStGewinn = new FiBuModul.Steuerschlüssel.Steuerschlüssel(User.Current, qStGewinnID);
				return qStGewinn;
			}
			set
			{
				// Assigning null clears only the cached object and leaves qStGewinnID as it is, so
				// the next get reloads the key for the old ID.
				qStGewinn = value;
				if (qStGewinn != null)
				{
					qStGewinnID = qStGewinn.ID;
					// A non-null key replaces the line's tax rate with its own rate.
					steuersatz = qStGewinn.Steuersatz;// Quellensteuer
				}
			}
		}
		#endregion
		#region QuellensteuerGwSt
		public FiBuModul.Steuerschlüssel.Steuerschlüssel QStGwSt
		{
			get
			{
				// Lazy loading also copies the key's location into ortID and ortName, which
				// replaces any OrtID set before this first access.
				if (qStGwSt == null && DatensatzToolkit.IsValidID(qStGwStID))
				{
					qStGwSt = new FiBuModul.Steuerschlüssel.Steuerschlüssel(User.Current, qStGwStID);
					ortID = qStGwSt.OrtID;
					ortName = qStGwSt.Ortsbezeichnung;
				}
				return qStGwSt;
			}
			set
			{
				qStGwSt = value;
				// Unlike the other tax setters, this one also resets the location on null: ortID
				// becomes 0 and ortName becomes an empty string.
				ortID = value == null ? 0 : value.OrtID;
				ortName = value == null ? "" : value.Ortsbezeichnung;
				if (qStGwSt != null)
				{
					qStGwStID = qStGwSt.ID;
					steuersatz = qStGwSt.Steuersatz;// Quellensteuer
				}
			}
		}
		#endregion
		#region QuellensteuerMwSt
		public FiBuModul.Steuerschlüssel.Steuerschlüssel QStMwSt
		{
			get
			{
				if (qStMwSt == null && DatensatzToolkit.IsValidID(qStMwStID))
					qStMwSt = new FiBuModul.Steuerschlüssel.Steuerschlüssel(User.Current, qStMwStID);
				return qStMwSt;
			}
			set
			{
				qStMwSt = value;
				if (qStMwSt != null)
				{
					qStMwStID = qStMwSt.ID;
					steuersatz = qStMwSt.Steuersatz;// Quellensteuer
				}
			}
		}
		#endregion
		#region Steuerschlüssel
		public FiBuModul.Steuerschlüssel.Steuerschlüssel Steuerschlüssel
		{
			get
			{
				if (stSchl == null && DatensatzToolkit.IsValidID(stSchlID))
					stSchl = new FiBuModul.Steuerschlüssel.Steuerschlüssel(User.Current, stSchlID);
				return stSchl;
			}
			// Unlike the withholding-tax setters, this setter leaves steuersatz unchanged; the
			// posting constructor sets the rate itself afterwards.
			set
			{
				stSchl = value;
				if (stSchl != null)
					stSchlID = stSchl.ID;
			}
		}
		#endregion

		#region private readonly string belegnummer1
		public string Belegnummer1
		{
			get { return belegnummer1; }
			set { belegnummer1 = value; }
		}
		#endregion
		#region Belegnummer2
		public string Belegnummer2
		{
			get { return belegnummer2; }
			set { belegnummer2 = value; }
		}
		#endregion
		#region private readonly nummer
		/// <summary>
		/// LaufendeNummer für den Vorgang
		/// </summary>
		public int Nummer
		{
			// Needs nummer to be set and to hold an integer: an instance from the user-only
			// constructor has nummer null, and non-numeric text makes int.Parse throw
			// FormatException.
			get { return int.Parse(nummer.Nummer); }
		}
		#endregion
		#region BuchungID
		public int BuchungID
		{
			get { return buchungID; }
			set { buchungID = value; }
		}
		#endregion
		#region GegenKonto
		/// <summary>
		/// KontoID des Gegenkontos
		/// </summary>
		public IKontoInterface GegenKonto
		{
			get
			{
				// Each access builds a fresh account object through KontoFactory, so repeated
				// reads do not share state; this getter uses the user field.
				if (kontoArtGKonto == KontoArt.Sachkonto)
					return KontoFactory.CreateKonto(user, gegenKontoID, kontoArtGKonto);
				return KontoFactory.CreateKonto(user, gegenKontonr, kontoArtGKonto);
			}
		}
		#endregion

		#region GegenKontoID
		public int GegenKontoID
		{
			get { return gegenKontoID; }
			set { gegenKontoID = value; }
		}
		#endregion
		#region GegenKontonr
		/// <summary>
		/// Kontonummer des Gegenkontos
		/// </summary>
		public int GegenKontonr
		{
			get { return gegenKontonr; }
			set { gegenKontonr = value; }
		}
		#endregion
		#region ID
		public int ID
		{
			get { return buchungsVorgangID; }
			set { buchungsVorgangID = value; }
		}
		#endregion
		#region Konto
		/// <summary>
		/// KontoID des Kontos
		/// </summary>
		public IKontoInterface Konto
		{
			get
			{
				if (kontoArtKonto == KontoArt.Sachkonto)
					return KontoFactory.CreateKonto(user, kontoID, kontoArtKonto);
				return KontoFactory.CreateKonto(user, kontonr, kontoArtKonto);
			}
		}
		#endregion

		#region KontoArtGKonto
		public KontoArt KontoArtGKonto
		{
			get { return kontoArtGKonto; }
			set { kontoArtGKonto = value; }
		}
		#endregion
		#region KontoArtKonto
		public KontoArt KontoArtKonto
		{
			get { return kontoArtKonto; }
			set { kontoArtKonto = value; }
		}
		#endregion
		#region KontoID
		public int KontoID
		{
			get { return kontoID; }
			set { kontoID = value; }
		}
		#endregion
		#region Kontonr
		/// <summary>
		/// Kontonummer des Kontos
		/// </summary>
		public int Kontonr
		{
			get { return kontonr; }
			set { kontonr = value; }
		}
		#endregion
		#region Steuersatz
		public decimal Steuersatz
		{
			get { return steuersatz; }
			set { steuersatz = value; }
		}
		#endregion
		#region UmsatzHaben
		/// <summary>
		/// UmsatzHaben
		/// </summary>
		public decimal UmsatzHaben
		{
			// Only the loading constructor fills the two amount fields. An instance built by the
			// posting constructor keeps both at zero in memory, even though the row stores the
			// amount on one side.
			get { return umsatzHaben; }
			set { umsatzHaben = value; }
		}
		#endregion
		#region UmsatzSoll
		/// <summary>
		/// UmsatzSoll
		/// </summary>
		public decimal UmsatzSoll
		{
			get { return umsatzSoll; }
			set { umsatzSoll = value; }
		}
		#endregion

		#region KstID
		public int KstID
		{
			get { return kstID; }
			set { kstID = value; }
		}
		#endregion
		#region KtrID
		public int KtrID
		{
			get { return ktrID; }
			set { ktrID = value; }
		}
		#endregion
		#region OrtID
		public int OrtID
		{
			get { return ortID; }
			set { ortID = value; }
		}
		#endregion

		#region QStMwStID
		/// <summary>
		/// QuellensteuerMWST ID
		/// </summary>
		public int QStMwStID
		{
			get { return qStMwStID; }
			set { qStMwStID = value; }
		}
		#endregion
		#region QStGewinnID
		/// <summary>
		/// QuellensteuerGewinn ID
		/// </summary>
		public int QStGewinnID
		{
			get { return qStGewinnID; }
			set { qStGewinnID = value; }
		}
		#endregion
		#region QStGwStID
		/// <summary>
		/// QuellensteuerGwSt ID
		/// </summary>
		public int QStGwStID
		{
			get { return qStGwStID; }
			set { qStGwStID = value; }
		}
		#endregion
		#region StSchlID
		public int StSchlID
		{
			get { return stSchlID; }
			set { stSchlID = value; }
		}
		#endregion
		#region UrBelegID
		public int UrBelegID
		{
			get { return urBelegID; }
			set { urBelegID = value; }
		}
		#endregion
		#region KassenbelegID
		public int KassenbelegID
		{
			get { return kassenbelegID; }
			set { kassenbelegID = value; }
		}
		#endregion

		#region BuchungText
		public string BuchungText
		{
			get { return buchungText; }
			set { buchungText = value; }
		}
		#endregion
		#region OrtName
		public string OrtName
		{
			get { return ortName; }
			set { ortName = value; }
		}
		#endregion

		#endregion

		#region Konstruktoren
		/// <summary>
		/// Konstruktor
		/// </summary>
		public Buchungsvorgang(User User)
		{
			// Sets only the user and the connection; every data field keeps its default and nummer
			// stays null.
			user = User.Current;
			dbConn = user.Datenbankverbindung;
		}
		/// <summary>
		/// Konstruktor
		/// </summary>
		public Buchungsvorgang(User User, int BuchVorgangID, int UrBelegID = 0, int KassenbelegID = 0)
		{
			user = User;
			dbConn = user.Datenbankverbindung;
			this.buchungsVorgangID = BuchVorgangID;
			// The LEFT JOIN still returns the line when it has no location row; aOrt is then null
			// and is read null-safe into ortName.
			using (IDataReaderEx dataReader = dbConn.getResultReaderEx("select bv.*,o.aOrt from BuchungsVorgang bv LEFT JOIN ort o ON o.OrtID = bv.OrtID WHERE bv.BuchungvorgangID=" + buchungsVorgangID))
			{
				// An unknown ID ends construction with a translated "not found" message instead of
				// leaving an empty object.
				if (dataReader.Read() == false)
				{
					throw new ApplicationException(Sprachtools.Translate("Der Datensatz konnte nicht gefunden werden"));
				}
				kstID = dataReader.GetNullsafeInt("KostenstelleID");
				ktrID = dataReader.GetNullsafeInt("KostentraegerID");
				nummer = new LaufendeNummer(dataReader["Nummer"].ToString());
				buchungID = dataReader.GetNullsafeInt("BuchungID");
				kontoID = dataReader.GetNullsafeInt("KontoID");
				gegenKontoID = dataReader.GetNullsafeInt("GegenKontoID");
				kontonr = dataReader.GetNullsafeInt("Konto");
				gegenKontonr = dataReader.GetNullsafeInt("GegenKonto");
				umsatzSoll = dataReader.GetDecimal("fpUmsatzSoll");
				umsatzHaben = dataReader.GetDecimal("fpUmsatzHaben");
				steuersatz = dataReader.GetDecimal("fpSteuersatz");
				stSchlID = dataReader.GetNullsafeInt("SteuerschluesselID");
				qStGewinnID = dataReader.GetNullsafeInt("QStGewinnID");
				qStMwStID = dataReader.GetNullsafeInt("QStMwStID");
				qStGwStID = dataReader.GetNullsafeInt("QStGwStID");
				ortID = dataReader.GetNullsafeInt("OrtID");
				ortName = dataReader.GetNullsafeString("aOrt");

				// The account kinds are stored as integer IDs and mapped back with
				// KontoArt.GetByID; they decide whether Konto and GegenKonto resolve by ID or by
				// number.
				kontoArtKonto = KontoArt.GetByID(dataReader.GetInt32("eKontoArtKonto"));
				kontoArtGKonto = KontoArt.GetByID(dataReader.GetInt32("eKontoArtGegenKonto"));
				buchungID = dataReader.GetInt32("BuchungID");
				belegnummer1 = dataReader.GetString("aBelegnr1");
				belegnummer2 = dataReader.GetString("aBelegnr2");
				buchungText = dataReader.GetString("aBuchungstext");
			}
			// These two IDs are taken from the arguments and not from the row.
			this.UrBelegID = UrBelegID;
			this.KassenbelegID = KassenbelegID;
		}
		/// <summary>
		/// Konstruktor bei OrtID
		/// </summary>
		public Buchungsvorgang(Standardbuchung AktBuchung, IKontoInterface Konto, IKontoInterface GegenKonto, decimal Betrag, KontoSeite KontoSeite, int OrtID)
			: this(AktBuchung, Konto, GegenKonto, Betrag, KontoSeite, null, null, null, null, OrtID)
		{

		}

		/// <summary>
		/// Konstruktor bei OrtID, Betrag, Konto, OrtID mit zu berücksichtigender Kostenstelle und Kostentraeger
		/// </summary>
		public Buchungsvorgang(Standardbuchung AktBuchung, IKontoInterface Konto, IKontoInterface GegenKonto, decimal Betrag, KontoSeite KontoSeite, FiBuModul.Kostenstelle.Kostenstelle KST, FiBuModul.Kostenstelle.Kostenstelle KTR, FiBuModul.Steuerschlüssel.Steuerschlüssel StSchl, string Text, int OrtID = 0)
			: this(AktBuchung, Konto, GegenKonto, Betrag, KontoSeite, KST, KTR, StSchl, Text, null, OrtID)
		{

		}

		/// <summary>
		/// Konstruktor bei OrtID, Betrag, Konto, Gegenkonto, OrtID, Kostenstelle und Kostenträger mit idividuellem Buchungstext
		/// </summary>
		public Buchungsvorgang(Standardbuchung AktBuchung, IKontoInterface Konto, IKontoInterface GegenKonto, decimal Betrag, KontoSeite KontoSeite,
			FiBuModul.Kostenstelle.Kostenstelle KST, FiBuModul.Kostenstelle.Kostenstelle KTR, FiBuModul.Steuerschlüssel.Steuerschlüssel StSchl, string Text,
			LaufendeNummer AktuelleNummer, int OrtID = 0)
			: this(AktBuchung, Konto, GegenKonto, Betrag, KontoSeite, KST, KTR, StSchl, Text, AktuelleNummer, null, null, null, OrtID, decimal.Zero)
		{

		}

		/// <summary>
		/// Konstruktor bei OrtID, Betrag, Konto, Gegenkonto, OrtID, Kostenstelle und Kostenträger mit idividuellem Buchungstext und einer zu berücksichtigender QuellensteuerSteuerschlüssel
		/// </summary>
		public Buchungsvorgang(Standardbuchung AktBuchung, IKontoInterface Konto, IKontoInterface GegenKonto, decimal Betrag, KontoSeite KontoSeite,
			FiBuModul.Kostenstelle.Kostenstelle KST, FiBuModul.Kostenstelle.Kostenstelle KTR, FiBuModul.Steuerschlüssel.Steuerschlüssel StSchl, string Text,
			LaufendeNummer AktuelleNummer, FiBuModul.Steuerschlüssel.Steuerschlüssel QuellensteuerGewinn, FiBuModul.Steuerschlüssel.Steuerschlüssel QuellensteuerMwSt,
				FiBuModul.Steuerschlüssel.Steuerschlüssel QuellensteuerGwSt, int ORTID, decimal QStGwStSteuersatz = 0m)
		{
			// The null checks come first, so a missing booking or account stops the method before
			// anything is written to the database.
			try
			{
				// The amount is formatted with two decimals and added to each error text, so the
				// message shows which posting failed, e.g. 1234.5 becomes 1234.50 with the current
				// culture's separators.
				string zusatzInfo1 = Sprachtools.Translate("\r\nBuchungsbetrag: {0}", Betrag.ToString("N2"));
				string zusatzInfo2 = Sprachtools.Translate("\r\nBitte überprüfen sie ggf. den/die verwendeten Steuerschlüssel.");

				if (AktBuchung == null)
					throw new ApplicationException(Sprachtools.Translate("Buchungsvorgang kann nicht erzeugt werden, da keine Buchung übergeben wurde.{0}", zusatzInfo1));
				if (Konto == null)
					throw new ApplicationException(Sprachtools.Translate("Buchungsvorgang kann nicht erzeugt werden, da kein Konto übergeben wurde.{0}{1}", zusatzInfo2, zusatzInfo1));
				if (GegenKonto == null)
					throw new ApplicationException(Sprachtools.Translate("Buchungsvorgang kann nicht erzeugt werden, da kein Gegenkonto übergeben wurde.{0}", zusatzInfo1));

				// The insert and the number lookup use the current global connection and not a
				// user's connection.
				dbConn = DbConnection.Current;
				this.Steuerschlüssel = StSchl;
				// The base rate comes from the main tax key, and is zero when no key is passed.
				steuersatz = this.Steuerschlüssel == null ? decimal.Zero : this.Steuerschlüssel.Steuersatz;
				// Only a null Text falls back to the booking's text; an empty string is kept as it
				// is.
				buchungText = Text == null ? AktBuchung.BuchungText : Text;
				// The order matters: each non-null withholding key overwrites steuersatz, so GwSt
				// wins over MwSt, MwSt over Gewinn, and all of them over the main key. For
				// example, a main key at 19 and a MwSt key at 5 with GwSt null give 5.
				QStGewinn = QuellensteuerGewinn;// Quellensteuer;
				QStMwSt = QuellensteuerMwSt;// Quellensteuer
				QStGwSt = QuellensteuerGwSt; //Quellensteuer
				// A non-zero explicit rate overrides every key-derived rate; zero means no
				// override.
				if (QStGwStSteuersatz != decimal.Zero)// Quellensteuer
					steuersatz = QStGwStSteuersatz;
				// Runs after the QStGwSt setter has copied that key's location, so the ORTID
				// argument always decides, including 0.
				this.OrtID = ORTID;

				// Without a given number, a new one is counted over bv.Nummer inside the fiscal
				// year of the booking's period. The row is then inserted with it, its new key
				// becomes ID, and the amount goes only into fpUmsatzSoll or fpUmsatzHaben,
				// depending on KontoSeite.
				nummer = AktuelleNummer == null ? new LaufendeNummer(dbConn, false, "buchungsvorgang bv join buchung b on b.buchungID=bv.BuchungID join buchungsperiode bp on bp.periodeID=b.periodeID", "bv.Nummer", "jahrID=" + AktBuchung.AktPeriode.JahrID, false) : AktuelleNummer;

				// der Buchungsvorgang
				this.buchungsVorgangID = dbConn.InsertValues_ID("buchungsvorgang",
					new Parameter("BuchungID", AktBuchung.ID),//...Die fachliche Transaktion / Journaleintrag / Buchungssatz (Soll/Haben)
					new Parameter("aBelegNr1", AktBuchung.Belegnummer1),
					new Parameter("aBelegNr2", AktBuchung.Belegnummer2),
					new Parameter("Nummer", nummer),
					new Parameter("Konto", Konto.KontoNr),
					new Parameter("KontoID", DbConnection.NullsafeInt(Konto.ID)),
					new Parameter("GegenKonto", GegenKonto.KontoNr),
					new Parameter("GegenKontoID", DbConnection.NullsafeInt(GegenKonto.ID)),
					new Parameter("eKontoArtKonto", Konto.KontoArt),
					new Parameter("eKontoArtGegenKonto", GegenKonto.KontoArt),
					new Parameter("SteuerschluesselID", DbConnection.NullsafeInt(this.stSchlID)),
					new Parameter("QStGewinnID", DbConnection.NullsafeInt(this.QStGewinnID)),// Quellensteuer
					new Parameter("QStMwStID", DbConnection.NullsafeInt(this.QStMwStID)),// Quellensteuer
					new Parameter("QStGwStID", DbConnection.NullsafeInt(this.QStGwStID)),// Quellensteuer
					new Parameter("OrtID", DbConnection.NullsafeInt(this.OrtID)),
					new Parameter("fpSteuersatz", this.steuersatz),
					new Parameter("KostenstelleID", KST),
					new Parameter("KostentraegerID", KTR),
					new Parameter("aBuchungsText", this.buchungText),
					new Parameter(KontoSeite == KontoSeite.Soll ? "fpUmsatzSoll" : "fpUmsatzHaben", Betrag));
				// With multi-row locking on, the passed account is reused only when it already
				// holds a locker, so the caller's locked state is kept; otherwise it is loaded
				// fresh. In this branch the account must implement IMultiRowLockerSupport, since
				// the as-cast otherwise yields null and the call throws.
				if (WindowsControlLibrary.Base.Helper.MRL_Base.MRLVerwenden)
				{
					if (Konto.KontoArt == KontoArt.Sachkonto)
					{
						// wenn das Konto nicht verplombt wurde gegebenenfalls MRLs aufräumen
						if ((Konto as IMultiRowLockerSupport).GetMultiRowLocker() == null)
							Konto = KontoFactory.CreateKonto(User.Current, Konto.ID, Konto.KontoArt);
					}
					// Sachkonten wurden bereits verplombt, alles andere hier nacharbeiten mit Kaltstart
					else if ((Konto as IMultiRowLockerSupport).GetMultiRowLocker() == null)
						Konto = KontoFactory.CreateKonto(User.Current, Konto.KontoNr, Konto.KontoArt);
				}
				else
				{
					// Without locking, the account is always reloaded fresh, by ID for a Sachkonto
					// and by number for any other kind, before its balance changes.
					if (Konto.KontoArt == KontoArt.Sachkonto)
						Konto = KontoFactory.CreateKonto(User.Current, Konto.ID, Konto.KontoArt);
					else
						Konto = KontoFactory.CreateKonto(User.Current, Konto.KontoNr, Konto.KontoArt);
				}
				
				// Lines taken over from the cash book change the balance carried forward; every
				// other origin changes the period's turnover.
				if (AktBuchung.Herkunft != Herkunft.Uebernommen_Aus_Kassenbuch)
				{
					Konto.UmsatzBuchen(Betrag, KontoSeite, AktBuchung.AktPeriode);
				}
				else
				{
					Konto.SaldenvortragBuchen(Betrag, KontoSeite, AktBuchung.AktPeriode);
				}
			}
			catch (ApplicationException aex)
			{
				// Only ApplicationException is caught and rethrown with its translated message
				// alone, so the original stack trace is dropped; any other exception passes
				// through unchanged.
				throw new ApplicationException(Sprachtools.Translate("{0}", aex.Message));
			}
		}
		#endregion

		#region Methoden
		public void KorrekturKontenErstellen(Standardbuchung AktBuchung)
		{
			// Reverses what the constructor posted, choosing the same branch by origin. Ordinary
			// entries have their turnover reversed whatever the account setup.
			if (AktBuchung.Herkunft != Herkunft.Uebernommen_Aus_Kassenbuch)
			{
				// The side is chosen by which amount is non-zero: Soll 0 and Haben 50 removes 50
				// from the Haben side, and with both at zero the Haben branch runs with 0.
				if (this.umsatzSoll != decimal.Zero)
				{
					Konto.UmsatzLöschen(this.umsatzSoll, KontoSeite.Soll, AktBuchung.AktPeriode);
				}
				else
				{
					Konto.UmsatzLöschen(this.umsatzHaben, KontoSeite.Haben, AktBuchung.AktPeriode);
				}
			}
			else
			{
				if (AktBuchung.Herkunft == Herkunft.Uebernommen_Aus_Kassenbuch)
				{
					if (this.umsatzSoll != decimal.Zero)
					{
						Konto.SaldenvortragLöschen(this.umsatzSoll, KontoSeite.Soll, AktBuchung.AktPeriode);
					}
					else
					{
						Konto.SaldenvortragLöschen(this.umsatzHaben, KontoSeite.Haben, AktBuchung.AktPeriode);
					}
				}
			}
		}

		/// <summary>
		/// Cost centre and cost unit are both loaded as Kostenstelle objects and are handled only
		/// for a Sachkonto. Both stored amounts are passed so each can remove its share for the
		/// given period.
		/// </summary>
		public void KSTBuchenLöschen(BuchungPeriode BuchPeriode)
		{
			// Kostenstelle des Vorgangs ermitteln
			if (DatensatzToolkit.IsValidID(this.kstID) && this.Konto.KontoArt == KontoArt.Sachkonto)
			{
				FiBuModul.Kostenstelle.Kostenstelle kst = new FiBuModul.Kostenstelle.Kostenstelle(this.user, this.kstID);
				// Each use of this.Konto creates a new account object through the factory, so the
				// kind check and the cast here work on separate instances.
				kst.UmsatzLöschen((SachKonto)this.Konto, this.umsatzSoll, this.UmsatzHaben, BuchPeriode);
			}
			// Kostenträger des Vorgangs ermitteln
			if (DatensatzToolkit.IsValidID(this.ktrID) && this.Konto.KontoArt == KontoArt.Sachkonto)
			{
				FiBuModul.Kostenstelle.Kostenstelle ktr = new FiBuModul.Kostenstelle.Kostenstelle(this.user, this.ktrID);
				ktr.UmsatzLöschen((SachKonto)this.Konto, this.umsatzSoll, this.UmsatzHaben, BuchPeriode);
			}
		}

		/// <summary>
		/// Deletes every line of the booking, not just this one, and passes the count of deleted
		/// rows on so the later numbers close the gap.
		/// </summary>
		public void Löschen(Standardbuchung AktBuchung)
		{
			// Buchungsvorgänge löschen
			int Count = dbConn.DeleteMultipleRows("buchungsvorgang", "BuchungID=" + AktBuchung.ID);
			// alle später gespeicherten laufenden Nummern minus Anzahl gelöschte BV
			NummernAktualisieren(AktBuchung, Count);
		}

		private void NummernAktualisieren(Standardbuchung AktBuchung, int Count)
		{
			// Finds the highest line ID in the same fiscal year that belongs to a later entry. The
			// renumbering below stops there, so line numbers from the next year are not shifted. A
			// null result means no later entry exists in this year, and no line is then shifted.
			string sMax = DbConnection.Current.gettext("SELECT MAX(BuchungvorgangID) FROM buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID WHERE bv.BuchungID>" + AktBuchung.ID + " AND JahrID=" + AktBuchung.AktPeriode.JahrID + " GROUP BY JahrID");
			if (sMax == null)
				return;
			// For example, with this.ID 100, sMax 140 and Count 3, the lines with keys 101 to 140
			// get their Nummer lowered by 3.
			string sql = "UPDATE buchungsvorgang SET Nummer=Nummer-" + Count + " WHERE BuchungvorgangID>" + this.ID;
			if (sMax != null)
				sql += " AND BuchungvorgangID<=" + sMax;
			DbConnection.Current.nonquery(sql);
		}

		public void SpeichernBelegNr(string BelegNr1, string BelegNr2)
		{
			// Writes only to the database; the in-memory belegnummer fields keep their old values.
			dbConn.UpdateValues("Buchungsvorgang", "BuchungvorgangID =" + this.ID, new Parameter("aBelegNr1", BelegNr1), new Parameter("aBelegNr2", BelegNr2));
		}

		public void SpeichernBuchungstext(string Text)
		{
			// Only the stored text changes; buchungText in this object is left as it is.
			dbConn.UpdateValues("Buchungsvorgang", "BuchungvorgangID =" + this.ID, new Parameter("aBuchungsText", Text));
		}

		public void SpeichernKorrektur(string Text)
		{
			// The stored text, not the in-memory one, decides which prefix is kept before the new
			// text.
			string OrigText = dbConn.gettext("select aBuchungsText from Buchungsvorgang where BuchungvorgangID =" + this.ID);
			// The checks run in this order and the first match wins. With "2% Skonto auf Rechnung"
			// and Text "neu", the prefix ends after "Skonto" (index 3 + 6 = 9) and the result is
			// "2% Skonto neu".
			if (OrigText.IndexOf("Skonto") > -1)
				Text = OrigText.Substring(0, OrigText.IndexOf("Skonto") + 6) + " " + Text;
			else if (OrigText.IndexOf(".aus ") > -1)
				Text = OrigText.Substring(0, OrigText.IndexOf(".aus ") + 5) + " " + Text;
			else if (OrigText.IndexOf(" aus ") > -1)
				Text = OrigText.Substring(0, OrigText.IndexOf(" aus ") + 5) + " " + Text;
			else if (OrigText.IndexOf("MwSt. ") > -1)
				Text = Sprachtools.Translate("MwSt.aus ") + Text;
			else if (OrigText.IndexOf("VorSt. ") > -1)
				Text = Sprachtools.Translate("VSt.aus ") + Text;
			// When no marker matches, the new text is stored unchanged.
			dbConn.UpdateValues("Buchungsvorgang", "BuchungvorgangID =" + this.ID, new Parameter("aBuchungsText", Text));
		}
		#endregion
	}
}
