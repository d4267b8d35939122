using System;
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Währungen;

namespace ReWeModul.Buchung.Data
{
	/// <summary>
	/// Kopf einer Zahlung (Tabelle zahlung): eine oder mehrere Zahlungspositionen, die offene Posten
	/// ausgleichen, mit Gesamtbetrag, Fälligkeit, Währung und eigener Bankverbindung. Aus ihr entstehen die
	/// SEPA-Datei und die DTAZV-Sätze; manuelle Ausgleiche legen je Buchung eine Zahlung an.
	/// </summary>
	public class Zahlung : ILockableDatensatz
	{
		private readonly User user;
		private readonly DbConnection dbConn;
		private int id;
		private DataRowLocker rowVersionInfo;
		private bool modified;
		private bool isNew;
		private bool deleted;
		private int währungID;
		private Währung währung;
		private List<Zahlungsposition> zahlungspositionen;

		#region Konstruktoren

		/// <summary>
		/// Legt eine neue Zahlung an (die Zeile wird sofort geschrieben, damit die Positionen auf ihre ID verweisen können).
		/// </summary>
		public Zahlung(User User, ZahlungsArt Zahlungsart)
		{
			user = User;
			dbConn = User.Datenbankverbindung;
			ZahlungsArt = Zahlungsart ?? ZahlungsArt.Kein;
			Herkunft = Herkunft.Manuell;
			DatumErstellt = new ZephirDate(dbConn.GetDateTime(false).Date);
			DatumFällig = DatumErstellt;
			Kurs = 1m;
			währungID = Mandant.Current.WährungID;
			Nummer = new LaufendeNummer(dbConn, false, "zahlung", "LfdNummer", false);
			id = dbConn.InsertValues_ID("zahlung",
				new Parameter("LfdNummer", Nummer.Nummer),
				new Parameter("eZahlungsart", ZahlungsArt.ID),
				new Parameter("eHerkunft", (int)Herkunft),
				new Parameter("dateErstellt", DatumErstellt.Datum),
				new Parameter("dateFaellig", DatumFällig.Datum),
				new Parameter("WaehrungID", währungID),
				new Parameter("fpKurs", Kurs));
			isNew = true;
			rowVersionInfo = new DataRowLocker(user, "zahlung", "ZahlungID", id);
		}

		/// <summary>
		/// Lädt eine vorhandene Zahlung.
		/// </summary>
		public Zahlung(User User, int ID)
		{
			user = User;
			dbConn = User.Datenbankverbindung;
			id = ID;
			Load();
			rowVersionInfo = new DataRowLocker(user, "zahlung", "ZahlungID", id);
		}

		#endregion

		#region Eigenschaften

		public int ID => id;
		public bool IsNew => isNew;
		public bool Modified { get { return modified; } set { modified = value; } }
		public bool Deleted => deleted;
		public bool Editiermodus => rowVersionInfo.Editiermodus;

		/// <summary>Laufende Nummer der Zahlung (Spalte LfdNummer).</summary>
		public LaufendeNummer Nummer { get; private set; }

		public ZahlungsArt ZahlungsArt { get; set; }

		public Herkunft Herkunft { get; set; }

		/// <summary>Summe der Zahlungspositionen.</summary>
		public decimal GesamtBetrag { get; set; }

		/// <summary>Die Vorkommastellen des Gesamtbetrags (Summenfeld des DTAZV-Z-Satzes).</summary>
		public decimal GesamtBetragVorkommastellen => Math.Truncate(Math.Abs(GesamtBetrag));

		/// <summary>Anzahl der Zahlungspositionen bzw. ausgeglichenen Posten.</summary>
		public int AnzahlDatensätze { get; set; }

		/// <summary>Ob die Zahlung in der Finanzbuchhaltung gebucht ist.</summary>
		public bool Verbucht { get; set; }

		/// <summary>ID der Buchung, mit der die Zahlung gebucht wurde.</summary>
		public int BuchungID { get; set; }

		public ZephirDate DatumErstellt { get; set; }

		/// <summary>Ausführungsdatum.</summary>
		public ZephirDate DatumFällig { get; set; }

		public decimal Kurs { get; set; }

		public Währung Währung
		{
			get
			{
				if (währung == null && DatensatzToolkit.IsValidID(währungID))
					währung = Währung.GetByID(währungID);
				return währung;
			}
			set
			{
				währung = value;
				währungID = DatensatzToolkit.GetNullSafeID(value);
			}
		}

		/// <summary>Kurzbezeichnung der Währung (z. B. "USD").</summary>
		public string Währung_A => Währung?.Kurzbez ?? "";

		/// <summary>IBAN des eigenen Kontos, von dem gezahlt bzw. auf das eingezogen wird.</summary>
		public string IBAN { get; set; } = "";

		/// <summary>BIC des eigenen Kontos.</summary>
		public string SWIFT { get; set; } = "";

		/// <summary>Bankleitzahl und Kontonummer des eigenen Kontos (Auftraggeber im DTAZV-Q-Satz).</summary>
		public long BLZ { get; set; }
		public long Kontonummer { get; set; }

		/// <summary>Ob für die Zahlung eine AWV-Meldung abzugeben ist.</summary>
		public bool AWVMeldung { get; set; }

		/// <summary>Kennung der Zahlungsdatei (Message-ID und Payment-Information-ID der SEPA-Datei).</summary>
		public string MessageID => Nummer.Nummer + "-" + id;

		/// <summary>Auftraggeber: die Firma des Mandanten.</summary>
		public string Firmenname => Mandant.Current.Firma1 ?? "";
		public string Firmenname2 => Mandant.Current.Firma2 ?? "";
		public string Strasse => Mandant.Current.Anschrift.Straße ?? "";
		public string Ort => Mandant.Current.Anschrift.Ort ?? "";

		/// <summary>Die Positionen der Zahlung (beim ersten Zugriff geladen).</summary>
		public List<Zahlungsposition> Zahlungsposition
		{
			get
			{
				if (zahlungspositionen == null)
				{
					zahlungspositionen = new List<Zahlungsposition>();
					foreach (object zeile in dbConn.getSingleColumn_Raw("SELECT ZahlungspositionID FROM zahlungsposition WHERE ZahlungID=? ORDER BY ZahlungspositionID", new Parameter("ZahlungID", id)))
						zahlungspositionen.Add(new Zahlungsposition(user, Convert.ToInt32(zeile)));
				}
				return zahlungspositionen;
			}
		}

		#endregion

		#region Laden, Speichern, Löschen

		private void Load()
		{
			using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM zahlung WHERE ZahlungID=?", new Parameter("ZahlungID", id)))
			{
				if (!dr.Read())
					throw new ApplicationException(Sprachtools.Translate("Die Zahlung konnte nicht gefunden werden."));
				Nummer = new LaufendeNummer(dr.GetNullsafeString("LfdNummer"));
				ZahlungsArt = ZahlungsArt.GetByID(dr.GetNullsafeInt("eZahlungsart"));
				Herkunft = (Herkunft)dr.GetNullsafeInt("eHerkunft");
				GesamtBetrag = dr.GetNullsafeDecimal("fpGesamtbetrag");
				AnzahlDatensätze = dr.GetNullsafeInt("AnzahlDatensaetze");
				Verbucht = dr.GetNullsafeBoolean("bVerbucht");
				BuchungID = dr.GetNullsafeInt("BuchungID");
				DatumErstellt = dr.GetZephirDate("dateErstellt");
				DatumFällig = dr.GetZephirDate("dateFaellig");
				währungID = dr.GetNullsafeInt("WaehrungID");
				Kurs = dr.GetNullsafeDecimal("fpKurs", 1m);
				IBAN = dr.GetNullsafeString("aIBAN");
				SWIFT = dr.GetNullsafeString("aSWIFT");
				BLZ = dr.GetInt64("BLZ");
				Kontonummer = dr.GetInt64("Kontonummer");
				AWVMeldung = dr.GetNullsafeBoolean("bAWVMeldung");
			}
			währung = null;
			zahlungspositionen = null;
			modified = false;
		}

		public bool QueryEditmode()
		{
			if (rowVersionInfo.QueryEditmode())
			{
				// Gesamtbetrag, Anzahl usw. werden von den Aufrufern fortgeschrieben; geladen wird nur bei einer
				// Zahlung, die schon gespeichert war.
				if (!isNew)
					Load();
				return true;
			}
			return false;
		}

		public void LeaveEditmode()
		{
			rowVersionInfo.LeaveEditmode();
		}

		public void Save()
		{
			dbConn.UpdateValues("zahlung", "ZahlungID=" + id,
				new Parameter("eZahlungsart", ZahlungsArt.ID),
				new Parameter("eHerkunft", (int)Herkunft),
				new Parameter("fpGesamtbetrag", GesamtBetrag),
				new Parameter("AnzahlDatensaetze", AnzahlDatensätze),
				new Parameter("bVerbucht", Verbucht),
				new Parameter("BuchungID", DatensatzToolkit.IsValidID(BuchungID) ? BuchungID : DBNull.Value),
				new Parameter("dateErstellt", DatumErstellt.Datum),
				new Parameter("dateFaellig", DatumFällig.Datum),
				new Parameter("WaehrungID", währungID),
				new Parameter("fpKurs", Kurs),
				new Parameter("aIBAN", IBAN),
				new Parameter("aSWIFT", SWIFT),
				new Parameter("BLZ", BLZ),
				new Parameter("Kontonummer", Kontonummer),
				new Parameter("bAWVMeldung", AWVMeldung));
			isNew = false;
			modified = false;
		}

		public void Discard()
		{
			if (isNew)
				Delete();
			modified = false;
		}

		/// <summary>
		/// Löscht die Zahlung mit ihren Positionen und deren Zuordnungen zu offenen Posten.
		/// </summary>
		public void Delete()
		{
			dbConn.nonquery("DELETE opz FROM opzahlungzuordnung opz JOIN zahlungsposition zp ON zp.ZahlungspositionID=opz.ZahlungspositionID WHERE zp.ZahlungID=?", new Parameter("ZahlungID", id));
			dbConn.nonquery("DELETE FROM zahlungsposition WHERE ZahlungID=?", new Parameter("ZahlungID", id));
			dbConn.nonquery("DELETE FROM zahlung WHERE ZahlungID=?", new Parameter("ZahlungID", id));
			deleted = true;
			isNew = false;
		}

		public void SetModified()
		{
			modified = true;
		}

		#endregion

		#region Buchungen

		/// <summary>
		/// Bucht die Kursdifferenz eines in Fremdwährung ausgeglichenen offenen Postens (OffenePosten.KursGuV,
		/// vorher mit KursGuVBerechnen ermittelt): ein Kursgewinn vom Personenkonto auf das Ertragskonto, ein
		/// Kursverlust vom Aufwandskonto auf das Personenkonto (im kolumbianischen Kontenrahmen beides auf das
		/// Ertragskonto). Ohne Kursdifferenz geschieht nichts.
		/// </summary>
		public void KursDifferenzBuchen(Standardbuchung Buchung, OffenePosten OP)
		{
			if (Standardbuchung.KursdifferenzNichtVorhanden(OP, währungID))
				return;

			FiBuParameter fibuParameter = FiBuParameter.GetFibuParameter();
			IKontoInterface personenkonto = Buchung.KontoSoll.KontoArt == KontoArt.Kunde || Buchung.KontoSoll.KontoArt == KontoArt.Lieferant
				? Buchung.KontoSoll : Buchung.KontoHaben;
			bool gewinn = OP.KursGuV > 0m;
			IKontoInterface kurskonto = gewinn || fibuParameter.SKRKolumbienEingestellt ? fibuParameter.ErträgeKurskonto : fibuParameter.AufwendungenKurskonto;
			if (kurskonto == null)
				throw new ApplicationException(gewinn
					? Sprachtools.Translate("Bitte legen Sie das Konto für Erträge aus Kursdifferenzen in der FiBu-Einrichtung fest!")
					: Sprachtools.Translate("Bitte legen Sie das Konto für Aufwendungen aus Kursdifferenzen in der FiBu-Einrichtung fest!"));

			Standardbuchung kursbuchung = new Standardbuchung(user);
			kursbuchung.KontoSoll = gewinn ? personenkonto : kurskonto;
			kursbuchung.KontoHaben = gewinn ? kurskonto : personenkonto;
			kursbuchung.Betrag = Math.Abs(OP.KursGuV);
			kursbuchung.Belegdatum = Buchung.Belegdatum;
			kursbuchung.BuchungDatum = dbConn.GetDateTime(false).Date;
			kursbuchung.Belegnummer1 = OP.BelegNr1;
			kursbuchung.Belegnummer2 = OP.BelegNr2;
			kursbuchung.BuchungText = Sprachtools.Translate("Kursdifferenz {0}", OP.BelegNr1);
			kursbuchung.AktSitzung = Buchung.AktSitzung;
			kursbuchung.AktStSchl = FiBuParameter.NullSteuerschlüssel;
			kursbuchung.Herkunft = Herkunft.Automatik;
			kursbuchung.ZahlungID = id;
			kursbuchung.StandardBuchungVerbuchen();
		}

		/// <summary>
		/// Sucht den Steuerschlüssel der gegebenen Art, mit dem die Ursprungsbuchung des offenen Postens
		/// gebucht wurde (für die Steuerkorrektur des Skontos bei Geschäftspartnern im Ausland); ohne
		/// einen solchen der Nullsteuerschlüssel.
		/// </summary>
		public static FiBuModul.Steuerschlüssel.Steuerschlüssel SteuerschlüsselSuchen(SchlüsselArt Art, OffenePosten OP)
		{
			if (OP.AktBuchung.Steuerschlüssel != null)
				foreach (FiBuModul.Steuerschlüssel.Steuerschlüssel schlüssel in OP.AktBuchung.Steuerschlüssel)
					if (schlüssel != null && schlüssel.Schlüsselart == Art)
						return schlüssel;
			return FiBuParameter.NullSteuerschlüssel;
		}

		/// <summary>
		/// Folgebuchung zur Zahlung eines offenen Postens: war die Ursprungsbuchung auf einem Sachkonto mit
		/// Folgebuchung (Steuer erst bei Zahlung fällig, eigenes Vorsteuer- und Umsatzsteuerkonto), wird die im
		/// gezahlten Betrag enthaltene Steuer vom Vorsteuer- auf das Umsatzsteuerkonto des Sachkontos umgebucht
		/// (bei Lieferanten in umgekehrter Richtung).
		/// </summary>
		public static void Folgebuchung(bool Lieferant, OffenePosten OP, decimal Betrag, DateTime Belegdatum, string Belegnummer1, string Belegnummer2,
			string BuchungText, ReWeModul.Sitzung.Sitzung AktSitzung, Herkunft Herkunft, Standardbuchung Buchung, string Fakturahinweis, ZephirDate LeistungsDatum)
		{
			Standardbuchung ursprung = OP.AktBuchung;
			FiBuModul.Sachkonto.SachKonto konto = (ursprung.KontoHaben as FiBuModul.Sachkonto.SachKonto) ?? (ursprung.KontoSoll as FiBuModul.Sachkonto.SachKonto);
			if (konto == null || !konto.Folgebuchung || konto.Steuerschlüssel == null || konto.MwStKonto == null || konto.VstKonto == null)
				return;

			decimal satz = konto.Steuerschlüssel.Steuersatz2 != 0 ? Convert.ToDecimal(konto.Steuerschlüssel.Steuersatz2) / 100 : FiBuParameter.Steuersatz19 / 100;
			decimal steuer = WindowsControlLibrary.Misc.FMath.Round(Math.Abs(Betrag) * satz / (1 + satz));
			if (steuer == 0)
				return;

			Standardbuchung steuerbuchung = new Standardbuchung(User.Current);
			steuerbuchung.KontoSoll = Lieferant ? konto.MwStKonto : konto.VstKonto;
			steuerbuchung.KontoHaben = Lieferant ? konto.VstKonto : konto.MwStKonto;
			steuerbuchung.Betrag = steuer;
			steuerbuchung.Belegdatum = Belegdatum;
			steuerbuchung.LeistungsDatum = LeistungsDatum;
			steuerbuchung.BuchungDatum = DbConnection.Current.GetDateTime(false).Date;
			steuerbuchung.Belegnummer1 = Belegnummer1;
			steuerbuchung.Belegnummer2 = Belegnummer2;
			steuerbuchung.BuchungText = BuchungText;
			steuerbuchung.Fakturahinweis = Fakturahinweis;
			steuerbuchung.AktSitzung = AktSitzung;
			steuerbuchung.AktStSchl = FiBuParameter.NullSteuerschlüssel;
			steuerbuchung.Herkunft = Herkunft.Automatik;
			steuerbuchung.ZahlungID = Buchung.ZahlungID;
			steuerbuchung.StandardBuchungVerbuchen();

			Standardbuchung.MeldungFolgebuchungAusgeben(Sprachtools.Translate("Steuer"),
				steuerbuchung.KontoSoll.KontoNr.ToString(), steuerbuchung.KontoSoll.Bezeichnung,
				steuerbuchung.KontoHaben.KontoNr.ToString(), steuerbuchung.KontoHaben.Bezeichnung,
				steuer, AktSitzung.Bezeichnung);
		}

		#endregion
	}
}
