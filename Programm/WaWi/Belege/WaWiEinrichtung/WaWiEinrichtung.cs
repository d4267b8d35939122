/*
 * Holds the single settings record for the merchandise system, which is row 1 of the
 * wawieinrichtung table. Through GetEinrichtung, the process loads it once and caches it in a
 * static field. Load reads every column into fields, decoding packed bit columns and lookup
 * objects, and also loads the whole belegdruckeinstellungen table, which the print-parameter
 * methods read and write by mapped document type. Editing follows a lock protocol: QueryEditmode
 * takes the row lock and reloads, Save writes the row and the print settings in one transaction,
 * and LeaveEditmode releases the lock. AlteBelegeArchivieren and ArchiviereBeleg build SQL updates
 * that set the archive flag on purchase documents, selected by document type and issue date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using DatabaseLibrary.Base;

using FiBuModul.Base;
using FiBuModul.Zahlungsbedingungen;
using FiBuModul.Kostenstelle;

using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Auswertung.AbcAnalyse;
using AuswertungsArt = WaWi.Artikel.Auswertung.AbcAnalyse.AuswertungsArt;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WaWi.Rechnungsbücher;

using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;

using CallaTia.Basis;

using DatabaseLibrary;

namespace WaWi.Belege.WaWiEinrichtung
{
	/// <summary>
	/// Enthält die Einstellungen, die jede Arbeitsstation übergreifend sind
	/// </summary>
	public class WaWiEinrichtung : IDatensatz, IDatabaseRow, ILockableDatensatz
	{
		/// <summary>
		/// Immer verwenden, ob eine Einrichtung von WaWi vorhanden ist.
		/// </summary>
		/// <returns></returns>
		public static WaWiEinrichtung GetEinrichtung()
		{
			// The user passed here only matters on the very first call in the process, because
			// every later call returns the cached instance whoever the current user is then.
			return GetEinrichtung(User.Current);
		}

		/// <summary>
		/// Gibt die einzige und einmalige WaWiEinrichtung zurück!
		/// </summary>
		/// <param name="User"></param>
		/// <returns></returns>
		static private WaWiEinrichtung GetEinrichtung(User User)
		{
			// Only the first call constructs and loads the instance, and every later call returns
			// that same object, so all callers share its fields. Save also stores the saved
			// instance in this field.
			if(einrichtung == null)
				einrichtung = new WaWiEinrichtung(User);

			return einrichtung;
		}

		/// <summary>
		/// The user is fixed at construction, and dbConn is read through this user on every access,
		/// so all queries that use dbConn run on this user's connection.
		/// </summary>
		private readonly User user;
		private DbConnection dbConn => user.Datenbankverbindung;

		/// <summary>
		/// Instances come only from GetEinrichtung. Load runs at once, so construction fails with
		/// an ApplicationException if row 1 of wawieinrichtung is absent.
		/// </summary>
		private WaWiEinrichtung(User User)
		{
			user = User;
			Load();
		}

		public Lagerhaltungsstrategien Lagerhaltungsstrategie;

		[DefaultValue(true)]
		public bool DirektArtikelImmerLieferbar { get; set; } = true;

		static private WaWiEinrichtung einrichtung;
		/// <summary>
		/// This field is static, and neither Load nor Save touches it, so it is not read from or
		/// written to the wawieinrichtung row.
		/// </summary>
		public static int NKSEinzelpreisRabattiert = 6;

		/// <summary>
		/// Gibt die Art der Belegnummernvergabe an
		/// </summary>
		public Nummervergabe Nummernvergabeart { get; set; }

		/// <summary>
		/// Gibt an, ob und wie Rohstoffkostenaufschläge im PDF beim Angebot ausgewiesen werden
		/// </summary>
		public RohstoffAufschlägeAusweisen RohstoffAufschlägeAusweisen { get; set; }

		/// <summary>
		/// The lock helper is created once, on the first Load. Editiermodus, QueryEditmode,
		/// LeaveEditmode and Save all call into it, so none of them can be used before Load has
		/// run.
		/// </summary>
		private DataRowLocker rowVersionInfo;

		public ExportType DefaultStücklistenImportOptionen;

		private LagerPlatz reparaturLagerplatz;

		/// <summary>
		/// Holt oder setzt den Reparatulagerplatz. Ist dieser != null, wird dieser zur Reparatur verwendet.
		/// </summary>
		public LagerPlatz ReparaturLager
		{
			get => reparaturLagerplatz;
			// Only values passed through this setter are checked; Load assigns the field directly.
			// Save stores only whether a location is set, as bReparaturlager, and Load then
			// restores LagerManager's default repair location rather than the location that was
			// assigned here.
			internal set
			{
				if (value != null)
				{
					// A location is rejected if either its storage or its storage area is locked.
					// Null passes without a check and clears the setting.
					if (value.Lager.Lagersperre || value.LagerBereichSperre)
						throw new ArgumentException(Sprachtools.Translate("Das Lager bzw. der Lagerbereich ist gesperrt und kann somit nicht verwendet werden."));
				}

				reparaturLagerplatz = value;
			}
		}
		
		/// <summary>
		/// Enthält die Einstellungen für das jeweilige Format
		/// </summary>
		private ZephirDataTable dtBelegDruckeinstellungen;

		/// <summary>
		/// These cached cost-centre objects are filled lazily by the DefaultKST and DefaultKTR
		/// properties from the matching ID fields below. The IDs are what Load reads.
		/// </summary>
		private Kostenstelle defaultKSTEK;
		private Kostenstelle defaultKSTVK;
		private Kostenstelle defaultKTREK;
		private Kostenstelle defaultKTRVK;

		public Abrechnungsablauf Abrechnungsablauf;
		/// <summary>
		/// This raw value is used by Vertreterabrechnung when encoding. The public
		/// Abrechnungsquelle property filters it by the FiBu licence when it is read.
		/// </summary>
		private Abrechnungsquelle abrechnungsquelle;
		private ProvisionBerechnungPeriode aktBerechnungPeriode;
		public bool AbgeschlosseneBestellungenArchivieren = false;
		public bool BezahlteBelegeImportieren;
		public bool ChaotischeLagerführung;
		public bool ChaotischeLagerführungFürAlle;
		public bool ChargenNrVorschlag;
		public bool EinlagerungErzeugen;
		public bool GeschäftspartneranschriftVergleich;
		public bool LagerplanungErstNachBelegabschluss;
		public bool NurAbgeschlosseneBelegeÜberführbar = false;
		public bool ProdArtikelKalkMitVkKalk = false;
		public bool RüstscheinErzeugen;
		public bool SKPJeStaffelAngleichen = false;
		public bool ZahlungsBedingungAbgleich;
		
		//Einrichtung für Vertreterabrechnungsvorschlag:
		private int aktPeriodeID;
		/// <summary>
		/// This is an age in months for offers and price requests, used by AlteBelegeArchivieren. A
		/// value of 0 or less turns off that pass.
		/// </summary>
		public int AngebotePreisanfragenArchivierenAb;
		public int Auftragsbestätigungsfrist;
		/// <summary>
		/// This is an age in months for all document types except offers and price requests. A
		/// value of 0 or less turns off that pass in AlteBelegeArchivieren.
		/// </summary>
		public int BelegeArchivierenAb;
		public int BestellBestätigungsFrist;
		private int defaultKSTEKID;
		private int defaultKSTVKID;
		private int defaultKTREKID;
		private int defaultKTRVKID;
		public int DefaultStücklistenImportObjekte;
		public int Einlagerungsfrist;
		public int LiefererinnerungVorFristEinkauf;
		public int LiefererinnerungVorFristVerkauf;
		public int Lieferfrist;
		public int Lieferpufferzeit;
		public int Liefervorlaufzeit;
		public int PositionsnummernSchrittweite;
		public int PreisanfrageBestätigungsFrist;

		public int Angebotsfrist;
		public int Angebotswiedervorlagefrist;
		public int Preisanfragewiedervorlagefrist;
		public int EKLieferfrist;
		/// <summary>
		/// Load writes the raw column into this field, so a 0 from the database stays here. The
		/// GewichtseinheitID property still reports 19 for it.
		/// </summary>
		public int gewichtseinheitID = 19;

		public ZahlungsArt EKZahlungsart { get; set; }
		public ZahlungsArt VKZahlungsart { get; set; }
		public Zahlungsbedingung EKZahlungsbedingung { get; set; }
		public Zahlungsbedingung VKZahlungsbedingung { get; set; }
		/// <summary>
		/// This property is persisted only through aktPeriodeID; Save writes the ID, not the
		/// object.
		/// </summary>
		public ProvisionBerechnungPeriode AktBerechnungPeriode
		{
			get
			{
				// The period object is built on first read, and only for a valid ID. An invalid ID
				// with nothing cached returns null.
				if(DatensatzToolkit.IsValidID(aktPeriodeID) && aktBerechnungPeriode == null)
					aktBerechnungPeriode = new ProvisionBerechnungPeriode(User.Current, aktPeriodeID);
				
				return aktBerechnungPeriode;
			}
			set
			{
				aktBerechnungPeriode = value;
				// The setter keeps the ID in step with the object, so assigning null makes Save
				// write ID 0.
				aktPeriodeID = (aktBerechnungPeriode == null ? 0 : aktBerechnungPeriode.ID);
			}
		}
		public WaWiAuswertungsPeriode AktAuswertungsPeriode { get; set; }
		public AuswertungsArt KundenAuswertungsArt { get; set; }
		public AuswertungsArt LieferantenAuswertungsArt { get; set; }
		public BerechnungsArt KundenBerechnungsArt { get; set; }
		public BerechnungsArt LieferantenBerechnungsArt { get; set; }

		public Versandart VersandArt { get; set; }
		public WindowsControlLibrary.Belege.ElektronischeRechnungArt ElektronischeRechnungArt { get; set; }
		public bool BeistellungOhneHilfslager { get; set; }
		/// <summary>
		/// The record always exists and is never new. Delete throws for the same reason.
		/// </summary>
		public bool Deleted => false;

		/// <summary>
		/// Throws if read before Load has created the lock helper.
		/// </summary>
		public bool Editiermodus => rowVersionInfo.Editiermodus;

		public bool IsNew => false;
		public bool KeinePreiseSpeichernEK { get; set; }
		public bool KeinePreiseSpeichernVK { get; set; }
		public bool KundenpreiseOhneAblaufdatumSpeichern { get; set; }
		/// <summary>
		/// Property setters never change this flag. Only SetModified sets it, and only Discard and
		/// a successful Save clear it.
		/// </summary>
		public bool Modified { get; private set; }
		public bool ProduktReservieren { get; set; }

		/// <summary>
		/// Feld int Feld mit 2 bool-Felder
		/// </summary>
		private byte Vertreterabrechnung
		{
			// The single byte column bBezahlteBelegeImportieren packs two settings: 0 means FiBu
			// without importing paid documents, 1 FiBu with it, 2 Verkauf without it, and 3
			// Verkauf with it. A source that is neither FiBu nor Verkauf encodes as 0.
			get
			{
				if (abrechnungsquelle == Abrechnungsquelle.FiBu)
					return (byte)(BezahlteBelegeImportieren ? 1 : 0);
				if (abrechnungsquelle == Abrechnungsquelle.Verkauf)
				{
					if (!BezahlteBelegeImportieren)
						return 2;
					return 3;
				}
				return 0;
			}
			set
			{
				// For 0, 1 and any unknown value, the source is chosen by the FiBu licence count.
				// For example, 1 with no FiBu licence gives BezahlteBelegeImportieren = true and
				// source Verkauf, which the getter then encodes as 3 on the next Save.
				switch (value)
				{
					case 0:
						BezahlteBelegeImportieren = false;
						abrechnungsquelle = CallaTia.Lizenzen.GetLicenseCount(LizenzTyp.Fibu) > 0 ? Abrechnungsquelle.FiBu : Abrechnungsquelle.Verkauf;
						break;
					case 1:
						BezahlteBelegeImportieren = true;
						abrechnungsquelle =  CallaTia.Lizenzen.GetLicenseCount(LizenzTyp.Fibu) > 0 ? Abrechnungsquelle.FiBu : Abrechnungsquelle.Verkauf;
						break;
					case 2:
						BezahlteBelegeImportieren = false;
						abrechnungsquelle = Abrechnungsquelle.Verkauf;
						break;
					case 3:
						BezahlteBelegeImportieren = true;
						abrechnungsquelle = Abrechnungsquelle.Verkauf;
						break;
					// Any value above 3 is handled like 0.
					default:
						BezahlteBelegeImportieren = false;
						abrechnungsquelle = CallaTia.Lizenzen.GetLicenseCount(LizenzTyp.Fibu) > 0 ? Abrechnungsquelle.FiBu : Abrechnungsquelle.Verkauf;
						break;
				}

			}
		}

		/// <summary>
		/// Gibt die Abrechnungsquelle aus. Falls keine Fibu vorhanden ist,
		/// kommt Verkauf zurück.
		/// </summary>
		public Abrechnungsquelle Abrechnungsquelle
		{
			get
			{
				// Without a FiBu licence the getter always returns Verkauf, even if the stored
				// value is FiBu. The setter stores whatever it is given, unfiltered.
				if (CallaTia.Lizenzen.GetLicenseCount(LizenzTyp.Fibu ) > 0)
					return abrechnungsquelle;
				return Abrechnungsquelle.Verkauf;
			}
			set { abrechnungsquelle = value; }
		}

		/// <summary>
		/// Holt oder setzt den Defaulwert der DefaultKST in der Buchführung.
		/// </summary>
		public Kostenstelle DefaultKSTEK
		{
			get
			{
				// An ID of 0 means no cost centre is set. Otherwise the object is loaded on first
				// access and cached. Assigning a value also updates the ID field.
				return defaultKSTEK ?? (defaultKSTEKID == 0 ? null : defaultKSTEK = new Kostenstelle(User.Current, defaultKSTEKID));
			}
			// The ID is kept in step with the object, and null becomes ID 0. Save reads these
			// getters, so a stored ID that has not been used yet makes the cost centre load during
			// Save.
			set { defaultKSTEK = value; defaultKSTEKID = (value == null ? 0 : value.ID); }
		}

		/// <summary>
		/// Holt oder setzt den Defaulwert der DefaultKST in der Buchführung.
		/// </summary>
		public Kostenstelle DefaultKSTVK
		{
			get
			{
				return defaultKSTVK ?? (defaultKSTVKID == 0 ? null : defaultKSTVK = new Kostenstelle(User.Current, defaultKSTVKID));
			}
			set { defaultKSTVK = value; defaultKSTVKID = (value == null ? 0 : value.ID); }
		}

		/// <summary>
		/// Holt oder setzt den Defaulwert der DefaultKST in der Buchführung.
		/// </summary>
		public Kostenstelle DefaultKTREK
		{
			get
			{
				return defaultKTREK ?? (defaultKTREKID == 0 ? null : defaultKTREK = new Kostenstelle(User.Current, defaultKTREKID));
			}
			set { defaultKTREK = value; defaultKTREKID = (value == null ? 0 : value.ID); }
		}

		/// <summary>
		/// Holt oder setzt den Defaulwert der DefaultKST in der Buchführung.
		/// </summary>
		public Kostenstelle DefaultKTRVK
		{
			get
			{
				return defaultKTRVK ?? (defaultKTRVKID == 0 ? null : defaultKTRVK = new Kostenstelle(User.Current, defaultKTRVKID));
			}
			set { defaultKTRVK = value; defaultKTRVKID = (value == null ? 0 : value.ID); }
		}

		public decimal EnergieZuschlag { get; set; }
		public decimal KundenUntergrenzeA { get; set; }
		public decimal KundenUntergrenzeB { get; set; }
		public decimal LieferantenUntergrenzeA { get; set; }
		public decimal LieferantenUntergrenzeB { get; set; }

		public int ERechnungFormularID { get; set; }

		/// <summary>
		/// 0 counts as unset in both directions. For example, setting 0 stores 19, and a 0 loaded
		/// into the field is read back and saved as 19.
		/// </summary>
		public int GewichtseinheitID
		{
			get
			{
				if (gewichtseinheitID != 0)
					return gewichtseinheitID;
				return 19;
			}
			set
			{
				if (value == 0)
					gewichtseinheitID = 19;
				else 
					gewichtseinheitID = value;
			}
		}
		/// <summary>
		/// The ID is constant because there is exactly one settings row. Load's query, the lock
		/// helper and Save's WHERE clause all use it.
		/// </summary>
		public int ID => 1;
		public string BenutzerName { get; set; }
		public string BenutzerPW { get; set; }
		public string CITec { get; set; }
		public string DokPfadERechnungExport { get; set; }
		public string EnergieZuschlagBezeichnung { get; set; }
		public string LieferantenNummer { get; set; }
		public string LieferantenNummerAuthorisiert { get; set; }

		public string PräfixRechungsnummer { get; set; }
		public string SoftwareNummer { get; set; }
		public string SoftwarePin { get; set; }
		/// <summary>
		/// Load never reads this flag and Save never writes it, so it only lives in memory.
		/// </summary>
		public bool VertragsPerioden_Editierbar { get; internal set; }

		/// <summary>
		/// Runs up to two passes and returns the sum of documents updated. Each cutoff is the
		/// database server date moved back by the configured number of months, and it is passed as
		/// the inclusive upper date, with no lower date. For example, with BelegeArchivierenAb = 6,
		/// every non-offer document issued up to the day six months before the server date is a
		/// candidate.
		/// </summary>
		public int AlteBelegeArchivieren() 
		{
			var anzahl = 0;
			if(AngebotePreisanfragenArchivierenAb > 0)
			{
				var von = new ZephirDate(dbConn.GetDate().AddMonths(-AngebotePreisanfragenArchivierenAb));
				anzahl += ArchiviereBeleg(
					new List<BelegTyp>(new[]
					                   	{
					                   		BelegTyp.Angebot,
					                   		BelegTyp.Preisanfrage
					                   	}), true, null, von);
			}
			if(BelegeArchivierenAb > 0)
			{
				// Enum.GetValues returns one entry per named member, so the Contains check keeps
				// types that share a numeric value from appearing twice. Offers and price requests
				// are then removed because the first pass handles them with its own cutoff.
				List<BelegTyp> Belege = new List<BelegTyp>();
				foreach(BelegTyp btyp in Enum.GetValues(typeof(BelegTyp)))
					if (!Belege.Contains(btyp)) Belege.Add(btyp);

				Belege.Remove(BelegTyp.Angebot);
				Belege.Remove(BelegTyp.Preisanfrage);
				
				var Vordatum = new ZephirDate(dbConn.GetDate().AddMonths(-BelegeArchivierenAb));
				anzahl += ArchiviereBeleg(Belege, true, null, Vordatum);
			}
			return anzahl;
		}

		/// <summary>
		/// Archiviert die angegebenen Belegtypen
		/// </summary>
		/// <param name="BelegTypen">Belegtypen die archiviert werden sollen</param>
		/// <param name="Archiv">Belege auch archivieren mit true, oder aus dem Archiv nehmen mit false</param>
		/// <param name="Von">Von-Datum (eingeschlossen)</param>
		/// <param name="Bis">Bis-Datum (eingeschlossen)</param>
		/// <param name="NurAbgeschlossene"></param>
		/// <returns>Anzahl archivierter Belege</returns>
		public int ArchiviereBeleg(List<BelegTyp> BelegTypen, bool Archiv, ZephirDate Von, ZephirDate Bis, bool NurAbgeschlossene = true)
		{
			// An empty type list returns 0 without any database access.
			if(BelegTypen.Count <= 0)
				return 0;

			// Collects base-article IDs of one-off articles found on the documents about to be
			// archived. They are archived in the same transaction.
			IList EinmalartikelListe = new ArrayList();

			// The query finds one-off base articles reachable from purchase documents that are not
			// yet archived, through positions, order positions and variants. The strWhere2
			// conditions are appended, so it only looks at the group of documents that are neither
			// offers nor framework documents.
			string ArtikelSQL =
				"SELECT distinct(ba.BasisartikelID),b.bArchiv,b.bVorgangabgeschlossen " +
				"FROM EinkaufBeleg b " +
				"JOIN EinkaufArtikelPositionen eap ON b.BelegID=eap.BelegID " +
				"JOIN BestellungArtikelPositionen bap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID " +
				"JOIN Varianten v ON v.VariantenID = bap.ArtikelID " +
				"JOIN Basisartikel ba ON ba.BasisartikelID = v.BasisartikelID " +
				"WHERE ba.eArtikelTyp =" + (int)ArtikelTyp.EinmalArtikel +
				" AND b.bArchiv=0 ";

			// Archiv chooses the value written to bArchiv in the document updates: 1 archives and
			// 0 takes documents out of the archive.
			var strArchiv = (Archiv ? "1" : "0");

			var strUpdate = (
				"UPDATE einkaufbeleg b " +
				"SET b.bArchiv=" + strArchiv +
				" WHERE 1=1 ");

			// Three condition groups are built. strWhere serves offers and price requests and
			// requires the due date dateFaellig to have passed. strWhere3 serves the framework
			// types and uses datefaellig2. strWhere2 serves every other type.
			var strWhere = " AND CURDATE()>dateFaellig ";
			var Kontrakte = string.Format("({0},{1},{2},{3})", (int)BelegTyp.EinkaufsKontrakt, (int)BelegTyp.EinkaufsKontraktAbruf, (int)BelegTyp.EinkaufsKontraktSammelAbruf, (int)BelegTyp.ArtikelMengenkontrakt);

			// Documents issued within the last 365 days must be closed, while older ones pass
			// regardless. For example, a document issued 400 days ago with an open process still
			// qualifies, but one issued 100 days ago qualifies only if bVorgangabgeschlossen = 1.
			string strWhere2 = " AND IF(DATEDIFF(CURDATE(), dateausgang) <= 365, bVorgangabgeschlossen, 1)=1 ";
			// Adds a further condition: non-contract documents need bRechnungErhalten = 1, and the
			// four contract types listed in Kontrakte need bVerbucht = 1 instead.
			if(NurAbgeschlossene) // wenn nur abgschlossene Belege archiviert werden wenden, kommt diese Option dazu
				strWhere2 += " AND ((b.bRechnungErhalten = 1 AND BelegTyp NOT IN " + Kontrakte + ")OR (BelegTyp IN " + Kontrakte + " AND b.bVerbucht = 1))";
			string strWhere3 = " AND CURDATE()>b.datefaellig2 ";

			// These flags record which groups received at least one type. Only those groups are
			// queried or updated, so a group left as an empty "IN(" list is never sent.
			bool nurKontrakteVerbrauchen = false;
			bool fvorbelege = false;
			bool belege = false;
			//Belegtypen zusammenfügen
			if (BelegTypen.Count != 0)
			{
				// Every type is appended with a trailing comma, which TrimEnd removes below. For
				// example, two types that both fall into strWhere2 end as "IN(a,b)" with their
				// numeric values.
				strWhere += "AND BelegTyp IN(";
				strWhere2 += "AND BelegTyp IN(";
				strWhere3 += "AND BelegTyp IN(";
				foreach (BelegTyp btyp in BelegTypen)
				{
					var strBtyp = (int)btyp + ",";

					if (btyp == BelegTyp.Preisanfrage || btyp == BelegTyp.Angebot)
					{
						strWhere += strBtyp;
						nurKontrakteVerbrauchen = true;
					}
					else if (btyp == BelegTyp.RahmenPreisanfrage || btyp == BelegTyp.RahmenAngebot)
					{
						strWhere3 += strBtyp;
						fvorbelege = true;
					}
					else
					{

						strWhere2 += strBtyp;
						belege = true;
					}
				}

				strWhere = strWhere.TrimEnd(new[] { ',' });
				strWhere2 = strWhere2.TrimEnd(new[] { ',' });
				strWhere3 = strWhere3.TrimEnd(new[] { ',' });

				strWhere += ")";
				strWhere2 += ")";
				strWhere3 += ")";
			}

			// The date bounds apply to dateAusgang in all three groups. A null Von or Bis leaves
			// that side open.
			if(Von != null)
			{
				var strVon = " AND dateAusgang >= '" + DbConnection.DateTimeToDBString(Von.Datum) + "'";

				strWhere += strVon;
				strWhere2 += strVon;
				strWhere3 += strVon;
			}

			if(Bis != null)
			{
				// Appending 23:59:59 to the end date keeps documents issued later that same day
				// inside the range.
				var strBis = " AND dateAusgang <= '" + DbConnection.DateTimeToDBString(Bis.Datum) + " 23:59:59'";

				strWhere += strBis;
				strWhere2 += strBis;
				strWhere3 += strBis;
			}

			// The article query must run before the updates, because it only matches documents
			// that still have bArchiv = 0. After the update, those documents would no longer be
			// found.
			if(belege)
			{
				using(var reader = DbConnection.Current.getResultReaderEx(ArtikelSQL + strWhere2))
				{
					while(reader.Read())
					{
						// The Contains check keeps each base-article ID in the list once, so the
						// IN list built later has no repeats.
						if(!EinmalartikelListe.Contains(reader.GetInt32("BasisartikelID")))
							EinmalartikelListe.Add(reader.GetInt32("BasisartikelID"));
					}
				}
			}

			try
			{
				// Article archiving and all three document updates share one transaction. Any
				// exception rolls it back and is rethrown as an ApplicationException that carries
				// the original as its inner exception.
				dbConn.BeginTransaction_OBSOLETE();
				EinmalartikelArchivieren(EinmalartikelListe);
				var ret = 0;
				if(nurKontrakteVerbrauchen)
					ret += dbConn.nonquery(strUpdate + strWhere);
				if(belege)
					ret += dbConn.nonquery(strUpdate + strWhere2);
				if(fvorbelege)
					ret += dbConn.nonquery(strUpdate + strWhere3);
				dbConn.Commit_OBSOLETE();
				// The count includes only rows changed by the document updates, not the base
				// articles.
				return ret;
			}
			catch(Exception Ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Archivieren der Belege aufgetreten!"), Ex);
			}
		}

		/// <summary>
		/// Binds the lock and row-version handling to row ID 1 of wawieinrichtung.
		/// </summary>
		private DataRowLocker CreateRowVersionInfo()
		{
			return new DataRowLocker(user, "wawieinrichtung", "WaWiEinrichtungID", ID);
		}

		/// <summary>
		/// Wirft eine Exception, da eine WaWiEinrichtung nicht gelöscht werden kann.
		/// </summary>
		public void Delete()
		{
			throw new DatabaseLibrary.Base.ZephirIllegalOperationException();
		}

		public void Discard()
		{
			// Only clears the flag and does not reset any field values. Reload or QueryEditmode
			// reads the stored values back.
			Modified = false;
		}

		/// <summary>
		/// falls Datum nach X Monate alt müssen Einmalartikel Basisartikel auch archiviert werden
		/// </summary>
		/// <param name="Liste"></param>
		private void EinmalartikelArchivieren(IList Liste)
		{
			// An empty list issues no statement at all.
			if(Liste.Count == 0)
				return;

			// Builds an IN list such as "(5,9)" from IDs 5 and 9, and marks those base articles as
			// archived.
			var strID = "(";
			foreach(int ID in Liste)
				strID += ID + ",";
			strID = strID.TrimEnd(new[] { ',' }) + ")";

			try
			{
				dbConn.nonquery("UPDATE Basisartikel SET bArchiv=1 WHERE BasisArtikelID IN " + strID);
			}
			catch { }
		}

		/// <summary>
		/// Takes purchase-document IDs and archives the business partners of those documents whose
		/// status is one-off (GeschäftspartnerStatus.Einmal). An empty list issues no statement.
		/// </summary>
		private void EinmalkundenUndLieferantenArchivieren(IList List)
		{
			try
			{
				if(List.Count != 0)
				{
					var strID = "(";
					foreach(var Temp in List)
						strID += Temp + ",";
					strID = strID.TrimEnd(new[] { ',' }) + ")";

					//Könnte zu Performance führen, aber auch ordentliche Verbesserung des Evermodes darstellen...
					DbConnection.Current.nonquery(
						"UPDATE k SET k.aArchiv=1 FROM kunden k INNER JOIN einkaufbeleg e ON k.kundenid=e.GeschaeftspartnerID " +
                        "WHERE e.belegid IN " + strID + " AND k.eStatus =" + (int)GeschäftspartnerStatus.Einmal);
				}
			}
			catch(ApplicationException AEx)
			{
				throw new ApplicationException(AEx.Message);
			}
		}

		/// <summary>
		/// Gibt ein DatenSet mit den Infos zum DruckFormat.
		/// </summary>
		/// <param name="Typ">Belegtyp</param>
		/// <param name="Schnelldruck">True wenn Dialog kommen soll!</param>
		/// <returns>DataSet mit Formateinstellungen</returns>
		public BelegtypDruckparameter GetBelegtypDruckparameter(BelegTyp Typ, bool Schnelldruck = false)
		{
			// If no row exists for the mapped type, the returned object keeps its default values.
			// Locate also moves the table's current row, and the getters below read from it.
			BelegtypDruckparameter Value = new BelegtypDruckparameter();

			// BelegTypen.Map can map several document types to one settings row, and
			// SetBelegtypDruckparameter uses the same mapping.
			if(dtBelegDruckeinstellungen.Locate("BelegTyp", ((int)BelegTypen.Map(Typ)).ToString()))
			{
				Value.BelegfussRtf = dtBelegDruckeinstellungen.GetString("Belegfuss");
				Value.AbsenderName = dtBelegDruckeinstellungen.GetNullsafeString("aAbsenderName");
				Value.AbsenderEMail = dtBelegDruckeinstellungen.GetNullsafeString("aAbsenderEMail");
				Value.BelegfussTextID = dtBelegDruckeinstellungen.GetNullsafeInt("BelegfussTextID", 0);
				Value.BelegBezTextID = dtBelegDruckeinstellungen.GetNullsafeInt("BelegBezTextID", 0);
				Value.ArtikelDruckAnsicht = (ArtikelDruckAnsicht)dtBelegDruckeinstellungen.GetInt32("ArtikelDruckAnsicht");
				Value.ArtikelDruckAnsichtVorbeleg = (ArtikelDruckAnsicht)dtBelegDruckeinstellungen.GetInt32("ArtikelDruckAnsichtVorbeleg");
				Value.BelegDruckeinstellungen = (BelegDruckeinstellungen)dtBelegDruckeinstellungen.GetInt32("DruckParameter");
				// With Schnelldruck set, the label comes from BelegTypenEnumDeutsch, not from the
				// stored Belegdruckbezeichnung.
				Value.Belegdruckbezeichnung = (Schnelldruck) ? BelegTypenEnumDeutsch.GetByID(Typ).Bezeichnung : dtBelegDruckeinstellungen.GetString("Belegdruckbezeichnung");
                Value.ID = dtBelegDruckeinstellungen.GetInt32("DruckAnsichtsOptionenID");
			}
			return Value;
		}

		/// <summary>
		/// Liste mit IDs der Berichtsparameter eines Belegtyps
		/// </summary>
		/// <param name="Belegtyp"></param>
		/// <returns></returns>
		public List<int> GetParameterIDListe(BelegTyp Belegtyp)
		{
			// Unlike the other print-setting methods, this compares the unmapped type. Type 0
			// returns an empty list. The scan leaves the table cursor at its end.
			List<int> Value = new List<int>();
			if (Belegtyp != 0)
			{
				dtBelegDruckeinstellungen.First();
				while (!dtBelegDruckeinstellungen.EOF)
				{
					if (dtBelegDruckeinstellungen.GetInt32("BelegTyp") == (int)Belegtyp)
						Value.Add(dtBelegDruckeinstellungen.GetInt32("DruckAnsichtsOptionenID"));
					dtBelegDruckeinstellungen.Next();
				}
			}
			return Value;
		}

		public void LeaveEditmode()
		{
			// Releases the row lock that QueryEditmode obtained.
			rowVersionInfo.LeaveEditmode();
		}

		/// <summary>
		/// Replaces every field with the stored values. Called by the constructor, QueryEditmode
		/// and Reload.
		/// </summary>
		private void Load()
		{
			using(IDataReaderEx reader = dbConn.getResultReaderEx(
				"SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " * FROM wawieinrichtung WHERE WaWiEinrichtungID=" + ID))
			{
				if(!reader.Read())
					throw new ApplicationException(Sprachtools.Translate("Der Datensatz der WaWiEinrichtung konnte nicht gefunden werden"));

				LagerplanungErstNachBelegabschluss = reader.GetBoolean("bLagerbewegungBeimAbschliessen");
				GeschäftspartneranschriftVergleich = reader.GetBoolean("bGeschaeftspartneranschriftVergleich");

				AbgeschlosseneBestellungenArchivieren = reader.GetBoolean("bBestellungenAutomatischArchivieren");
				ChargenNrVorschlag = reader.GetBoolean("bChargenNrVorschlag");

				Lagerhaltungsstrategie = Lagerhaltungsstrategien.GetByID(reader.GetInt32("eLagerhaltungsstrategie"));

				RüstscheinErzeugen = reader.GetBoolean("bRuestscheinErzeugen");
				EinlagerungErzeugen = reader.GetBoolean("bEinlagerungErzeugen");
				// bChaotischesLager is a bit field: 0x01 turns on chaotic storage and 0x02 applies
				// it to all. For example, 3 sets both, and Save writes their sum back.
				int Optionen = reader.GetInt32("bChaotischesLager");
				ChaotischeLagerführung = (Optionen & 0x01) == 0x01;
				ChaotischeLagerführungFürAlle = (Optionen & 0x02) == 0x02;

				DefaultStücklistenImportOptionen = (ExportType)reader.GetInt32("DefaultStuecklistenImportOptionen");
				DefaultStücklistenImportObjekte = reader.GetInt32("DefaultStuecklistenImportObjekte");

				ZahlungsBedingungAbgleich = reader.GetBoolean("bZahlungBedAbgleich");

				BestellBestätigungsFrist = reader.GetInt32("BestellBestaetigungsFrist");
				LiefererinnerungVorFristVerkauf = reader.GetInt32("LiefererinnerungVorFrist");
				LiefererinnerungVorFristEinkauf = reader.GetInt32("LiefererinnerungVorFristEinkauf");
				Einlagerungsfrist = reader.GetInt32("Einlagerungsfrist");
				PreisanfrageBestätigungsFrist = reader.GetInt32("PreisanfrageBestaetigungsFrist");
				Auftragsbestätigungsfrist = reader.GetInt32("Auftragsbestaetigungsfrist");
				Liefervorlaufzeit = reader.GetInt32("Liefervorlaufzeit");
				Lieferpufferzeit = reader.GetNullsafeInt("Lieferpufferzeit", 0);

				// bProduktReservieren is also packed: 0x01 is ProduktReservieren and 0x02 is
				// ProdArtikelKalkMitVkKalk. Save recombines them with a bitwise OR.
				sbyte befehl = reader.GetSByte("bProduktReservieren");
				ProduktReservieren = (befehl & 0x01) == 0x01;
				ProdArtikelKalkMitVkKalk = (befehl & 0x02) == 0x02;

				// Only the IDs are read here; the cost-centre objects are loaded by their
				// properties when first used.
				defaultKSTEKID = reader.GetNullsafeInt("defaultKSTIDEK",0);
				defaultKSTVKID = reader.GetNullsafeInt("defaultKSTIDVK",0);
				defaultKTREKID = reader.GetNullsafeInt("defaultKTRIDEK",0);
				defaultKTRVKID = reader.GetNullsafeInt("defaultKTRIDVK",0);

				Angebotsfrist = reader.GetNullsafeInt("Angebotsfrist",0);
				Lieferfrist = reader.GetNullsafeInt("Lieferfrist",0);
				EKLieferfrist = reader.GetNullsafeInt("EKLieferfrist", 0);
				Angebotswiedervorlagefrist = reader.GetNullsafeInt("Angebotswiedervorlagefrist",0);
				Preisanfragewiedervorlagefrist = reader.GetNullsafeInt("PreisanfrageWiedervorlageFrist",0);

				EKZahlungsart = ZahlungsArt.GetByID(reader.GetInt32("eEKZahlungsart"));

				// A payment-terms object is created only for a valid ID, and Save writes its ID
				// back through GetNullSafeID.
				int ZahlungsbedID = reader.GetNullsafeInt("EKZahlungsbedingungID",0);
				if(DatensatzToolkit.IsValidID(ZahlungsbedID))
					EKZahlungsbedingung = new Zahlungsbedingung(User.Current, ZahlungsbedID);

				VKZahlungsart = ZahlungsArt.GetByID(reader.GetInt32("eVKZahlungsart"));

				ZahlungsbedID = reader.GetNullsafeInt("VKZahlungsbedingungID", 0);
				if(DatensatzToolkit.IsValidID(ZahlungsbedID))
					VKZahlungsbedingung = new Zahlungsbedingung(User.Current, ZahlungsbedID);

				// Decoded through the Vertreterabrechnung setter, which sets both
				// BezahlteBelegeImportieren and abrechnungsquelle according to the FiBu licence.
				Vertreterabrechnung = reader.GetByte("bBezahlteBelegeImportieren");

				Abrechnungsablauf = Abrechnungsablauf.GetByID(reader.GetInt32("eAbrechnungsablauf"));

				// Only the ID is read; AktBerechnungPeriode builds the period object lazily.
				aktPeriodeID = reader.GetNullsafeInt("AktPeriodeID", 0);

				int ExportperiodeID = reader.GetNullsafeInt("WaWiAuswertungsPeriodeID", 0);
				if(DatensatzToolkit.IsValidID(ExportperiodeID))
					AktAuswertungsPeriode = new WaWiAuswertungsPeriode(user, ExportperiodeID);
				BelegeArchivierenAb = reader.GetInt32("BelegeArchivierenAb");
				AngebotePreisanfragenArchivierenAb = reader.GetInt32("AngebotePreisanfragenArchivierenAb");
				PositionsnummernSchrittweite = reader.GetInt32("PositionsnummernSchrittweite");

				LieferantenUntergrenzeA = reader.GetDecimal("LieferantenUntergrenzeA");
				LieferantenUntergrenzeB = reader.GetDecimal("LieferantenUntergrenzeB");

				EnergieZuschlag = reader.GetDecimal("fpEnergieZuschlag");
				EnergieZuschlagBezeichnung = reader.GetString("aEnergieZuschlagAlternativ");

				KundenUntergrenzeA = reader.GetDecimal("KundenUntergrenzeA");
				KundenUntergrenzeB = reader.GetDecimal("KundenUntergrenzeB");

				KundenAuswertungsArt = (AuswertungsArt)reader.GetInt32("KundenAuswertungsArt");
				LieferantenAuswertungsArt = (AuswertungsArt)reader.GetInt32("LieferantenAuswertungsArt");

				KundenBerechnungsArt = (BerechnungsArt)reader.GetInt32("KundenBerechnungsArt");
				LieferantenBerechnungsArt = (BerechnungsArt)reader.GetInt32("LieferantenBerechnungsArt");

				KeinePreiseSpeichernEK = reader.GetBoolean("bKeinePreiseSpeichernEK");
				KeinePreiseSpeichernVK = reader.GetBoolean("bKeinePreiseSpeichernVK");

				RohstoffAufschlägeAusweisen = RohstoffAufschlägeAusweisen.GetByID(reader.GetInt32("eRohstoffAufschlaegeAusweisen"));
				Nummernvergabeart = Nummervergabe.GetByID(reader.GetInt32("eNummernvergabe"));
				NurAbgeschlosseneBelegeÜberführbar = reader.GetBoolean("bNurAbgeschlosseneBelegeUeberfuehrbar");

				SKPJeStaffelAngleichen = reader.GetBoolean("bSKPStaffel");
				// Assigned to the raw field, so the 0-to-19 mapping of the GewichtseinheitID
				// property is skipped here.
				gewichtseinheitID = reader.GetInt32("GewichtsEinheitID");
				// The column holds only a flag; when it is set, LagerManager supplies the
				// location.
				reparaturLagerplatz = reader.GetBoolean("bReparaturlager") ? LagerManager.GetReparaturLagerDefaultPlatz() : null;
				BeistellungOhneHilfslager = reader.GetBoolean("bBeistellEigentum");
				KundenpreiseOhneAblaufdatumSpeichern = reader.GetBoolean("bKundenpreiseOhneAblaufdatumSpeichern");
				DirektArtikelImmerLieferbar = reader.GetBoolean("bDirektArtikelImmerLieferbar");
				ElektronischeRechnungArt = ElektronischeRechnungArt.GetByID(reader.GetInt32("eElektronischeRechnungArt"));
				VersandArt = (Versandart)reader.GetInt32("UBLXMLeVersandart");
				DokPfadERechnungExport = reader.GetNullsafeString("aDokPfadERechnungExport");
				LieferantenNummer = reader.GetString("UBLXMLaLieferantNummer");
				LieferantenNummerAuthorisiert = reader.GetString("UBLXMLaLieferantNummerAutho");
				PräfixRechungsnummer = reader.GetString("UBLXMLPraefixRNr");
				SoftwareNummer = reader.GetString("UBLXMLaSoftwareNummer");
				SoftwarePin = reader.GetString("UBLXMLaSoftwarePin");
				BenutzerName = reader.GetString("UBLXMLBenutzerName");
				BenutzerPW = reader.GetString("UBLXMLBenutzerPW");
				CITec = reader.GetString("UBLXMLCITec");
				ERechnungFormularID = reader.GetNullsafeInt("ERechnungFormularID", 0);
			}
			// The lock helper is kept; the print-settings table is recreated on every load. This
			// discards any unsaved changes to print settings.
			if(rowVersionInfo == null)
				rowVersionInfo = CreateRowVersionInfo();
			dtBelegDruckeinstellungen = new ZephirDataTable(dbConn, "belegdruckeinstellungen", "SELECT * FROM belegdruckeinstellungen", null, "DruckAnsichtsOptionenID");
		}

		public string PositionsnummerFormatieren(int Posnummer)
		{
			// Formats a position number as its plain decimal text, for example 10 becomes "10".
			return Posnummer.ToString();
		}

		public void PreiseSpeichernEkFlagÜbernehmen()
		{
			// Copies the purchase-side flag onto every supplier record in kunden, with parameters
			// bound by position. The statement runs at once, outside Save's transaction.
			dbConn.nonquery("update kunden set bKeinePreiseSpeichern=? where eTyp=?", 
				new Parameter("bKeinePreiseSpeichern", KeinePreiseSpeichernEK),
				new Parameter("eTyp", GeschäftspartnerTyp.Lieferant));
		}

		public void PreiseSpeichernVkFlagÜbernehmen()
		{
			// Copies the sales-side flag onto every customer record in kunden, as an immediate
			// statement outside Save's transaction.
			dbConn.nonquery("update kunden set bKeinePreiseSpeichern=? where eTyp=?",
				new Parameter("bKeinePreiseSpeichern", KeinePreiseSpeichernVK),
				new Parameter("eTyp", GeschäftspartnerTyp.Kunde));
		}

		/// <summary>
		/// On success it reloads everything, so editing starts from the current database values.
		/// Returns false when the lock helper declines without an exception. A lock held by another
		/// user becomes an ApplicationException that names that user.
		/// </summary>
		public bool QueryEditmode()
		{
			try
			{
				if(rowVersionInfo.QueryEditmode())
				{
					Load();
					return true;
				}
				return false;
			}
			catch(EditmodeFailedException Ex)
			{
				throw new ApplicationException(Sprachtools.Translate("Die Einrichtung kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", Ex.User.VollName));
			}
		}

		/// <summary>
		/// Rereads the row and rebuilds the print-settings table without taking the lock.
		/// </summary>
		internal void Reload()
		{
			Load();
		}
		
		/// <summary>
		/// Writes the row, the print-settings table and the row-version update in one transaction.
		/// Modified is cleared and the static cache points to this instance only after a successful
		/// commit.
		/// </summary>
		public void Save()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				// All columns are written on each Save, with no check for which ones changed. The
				// two packed bit columns are recombined from their flag pairs.
				dbConn.UpdateValues("wawieinrichtung", "WaWiEinrichtungID=" + ID,
					new Parameter("bLagerbewegungBeimAbschliessen", LagerplanungErstNachBelegabschluss),
					new Parameter("bBestellungenAutomatischArchivieren", AbgeschlosseneBestellungenArchivieren),
					new Parameter("bChargenNrVorschlag", ChargenNrVorschlag),
					new Parameter("eLagerhaltungsstrategie", Lagerhaltungsstrategie),
					new Parameter("BestellBestaetigungsFrist", BestellBestätigungsFrist),
					new Parameter("LiefererinnerungVorFrist", LiefererinnerungVorFristVerkauf),
					new Parameter("PreisanfrageBestaetigungsFrist", PreisanfrageBestätigungsFrist),
					new Parameter("Auftragsbestaetigungsfrist", Auftragsbestätigungsfrist),
					new Parameter("Einlagerungsfrist", Einlagerungsfrist),
					new Parameter("Angebotsfrist", Angebotsfrist),
					new Parameter("Lieferfrist", Lieferfrist),					
					new Parameter("EKLieferfrist", EKLieferfrist),
					new Parameter("Angebotswiedervorlagefrist", Angebotswiedervorlagefrist),
					new Parameter("PreisanfrageWiedervorlageFrist", Preisanfragewiedervorlagefrist),
					new Parameter("Liefervorlaufzeit", Liefervorlaufzeit),
					new Parameter("Lieferpufferzeit", Lieferpufferzeit),
					new Parameter("DefaultStuecklistenImportOptionen", DefaultStücklistenImportOptionen),
					new Parameter("DefaultStuecklistenImportObjekte", DefaultStücklistenImportObjekte),
					new Parameter("bRuestscheinErzeugen", RüstscheinErzeugen),
					new Parameter("bChaotischesLager", (ChaotischeLagerführung ? 0x01 : 0) + (ChaotischeLagerführungFürAlle ? 0x02 : 0)),
					new Parameter("bEinlagerungErzeugen", EinlagerungErzeugen),
					new Parameter("bGeschaeftspartneranschriftVergleich", GeschäftspartneranschriftVergleich),
					new Parameter("defaultKSTIDEK", DefaultKSTEK),
					new Parameter("defaultKSTIDVK", DefaultKSTVK),
					new Parameter("defaultKTRIDEK", DefaultKTREK),
					new Parameter("defaultKTRIDVK", DefaultKTRVK),
					new Parameter("eEKZahlungsart", EKZahlungsart),
					new Parameter("EKZahlungsbedingungID", DatensatzToolkit.GetNullSafeID(EKZahlungsbedingung)),
					new Parameter("eVKZahlungsart", VKZahlungsart),
					new Parameter("VKZahlungsbedingungID", DatensatzToolkit.GetNullSafeID(VKZahlungsbedingung)),
					new Parameter("bBezahlteBelegeImportieren", Vertreterabrechnung),
					new Parameter("eAbrechnungsablauf", Abrechnungsablauf),
					new Parameter("AktPeriodeID", DbConnection.NullsafeInt(aktPeriodeID)),
					new Parameter("BelegeArchivierenAb", BelegeArchivierenAb),
					new Parameter("AngebotePreisanfragenArchivierenAb", AngebotePreisanfragenArchivierenAb),
					new Parameter("WaWiAuswertungsPeriodeID", AktAuswertungsPeriode?.ID),
					new Parameter("PositionsnummernSchrittweite", PositionsnummernSchrittweite),
					new Parameter("bProduktReservieren", (ProduktReservieren ? 0x01 : 0) | (ProdArtikelKalkMitVkKalk ? 0x02 : 0)),
					new Parameter("bBeistellEigentum", BeistellungOhneHilfslager),
					new Parameter("fpEnergieZuschlag", EnergieZuschlag),
					new Parameter("aEnergieZuschlagAlternativ",EnergieZuschlagBezeichnung),
					new Parameter("LieferantenUntergrenzeA", LieferantenUntergrenzeA),
					new Parameter("LieferantenUntergrenzeB", LieferantenUntergrenzeB),
					new Parameter("KundenUntergrenzeA", KundenUntergrenzeA),
					new Parameter("KundenUntergrenzeB", KundenUntergrenzeB),
					new Parameter("KundenAuswertungsArt", KundenAuswertungsArt),
					new Parameter("LieferantenAuswertungsArt", LieferantenAuswertungsArt),
					new Parameter("KundenBerechnungsArt", KundenBerechnungsArt),
					new Parameter("LieferantenBerechnungsArt", LieferantenBerechnungsArt),
					new Parameter("eElektronischeRechnungArt", ElektronischeRechnungArt),
					new Parameter("UBLXMLeVersandart", VersandArt),
					new Parameter("UBLXMLaSoftwareNummer", SoftwareNummer),
					new Parameter("UBLXMLaLieferantNummer", LieferantenNummer),
					new Parameter("UBLXMLaLieferantNummerAutho", LieferantenNummerAuthorisiert),
					new Parameter("UBLXMLPraefixRNr", PräfixRechungsnummer),
					new Parameter("UBLXMLaSoftwarePin", SoftwarePin),
					new Parameter("UBLXMLCITec", CITec),
					new Parameter("UBLXMLBenutzerName", BenutzerName),
					new Parameter("UBLXMLBenutzerPW", BenutzerPW),
					new Parameter("aDokPfadERechnungExport", DbConnection.NullsafeString(DokPfadERechnungExport)),
					new Parameter("ERechnungFormularID", DbConnection.NullsafeInt(ERechnungFormularID)),
					new Parameter("bKeinePreiseSpeichernVK", KeinePreiseSpeichernVK),
					new Parameter("bKeinePreiseSpeichernEK", KeinePreiseSpeichernEK),
					new Parameter("eRohstoffAufschlaegeAusweisen", RohstoffAufschlägeAusweisen),
					new Parameter("eNummernvergabe", Nummernvergabeart),
					new Parameter("bSKPStaffel", SKPJeStaffelAngleichen),
					new Parameter("bNurAbgeschlosseneBelegeUeberfuehrbar", NurAbgeschlosseneBelegeÜberführbar),
					new Parameter("GewichtsEinheitID", GewichtseinheitID),
					new Parameter("bReparaturlager", reparaturLagerplatz != null),
					new Parameter("LiefererinnerungVorFristEinkauf", LiefererinnerungVorFristEinkauf),
					new Parameter("bZahlungBedAbgleich", ZahlungsBedingungAbgleich),
					new Parameter("bKundenpreiseOhneAblaufdatumSpeichern", KundenpreiseOhneAblaufdatumSpeichern),
					new Parameter("bDirektArtikelImmerLieferbar", DirektArtikelImmerLieferbar)
					);

				// Print-setting changes made through SetBelegtypDruckparameter reach the database
				// here, inside the same transaction as the row update.
				dtBelegDruckeinstellungen.Update(false);
			
				// Runs after both writes and before the commit, so the row-version change rolls
				// back together with them.
				rowVersionInfo.Modify();

				dbConn.Commit_OBSOLETE();
				Modified = false;
				einrichtung = this;
			}
			catch(Exception Ex)
			{
                // Rolls back every write in the transaction before the exception propagates to the
                // caller.
                dbConn.Rollback_OBSOLETE();
				throw Ex;
			}
		}

		/// <summary>
		/// The values change only the in-memory table. They reach the database on Save, and a Load
		/// before then, through QueryEditmode or Reload, replaces the table and drops them.
		/// </summary>
		public void SetBelegtypDruckparameter(BelegTyp Typ, BelegtypDruckparameter Parms)
		{
			// Lookup uses the mapped type, and a new row stores the mapped type too. The field
			// assignments that follow write to the current row of the table.
			if(!dtBelegDruckeinstellungen.Locate("BelegTyp", ((int)BelegTypen.Map(Typ)).ToString()))
			{
				var row = dtBelegDruckeinstellungen.AddDataRow();
				row["BelegTyp"] = (int)BelegTypen.Map(Typ);
			}
			
			dtBelegDruckeinstellungen["ArtikelDruckAnsicht"] = (int)Parms.ArtikelDruckAnsicht;
			dtBelegDruckeinstellungen["ArtikelDruckAnsichtVorbeleg"] = (int)Parms.ArtikelDruckAnsichtVorbeleg;
			dtBelegDruckeinstellungen["Belegdruckbezeichnung"] = Parms.Belegdruckbezeichnung;
			dtBelegDruckeinstellungen["DruckParameter"] = (int)Parms.BelegDruckeinstellungen;
			dtBelegDruckeinstellungen["BelegfussTextID"] = DbTools.NullSafeID(Parms.BelegfussTextID);
			dtBelegDruckeinstellungen["BelegBezTextID"] = DbTools.NullSafeID(Parms.BelegBezTextID);
			dtBelegDruckeinstellungen["aAbsenderEMail"] = Parms.AbsenderEMail;
			dtBelegDruckeinstellungen["aAbsenderName"] = Parms.AbsenderName;
			dtBelegDruckeinstellungen["Belegfuss"] = Parms.BelegfussRtf;
		}

		/// <summary>
		/// This is the only way Modified becomes true; Save and Discard clear it.
		/// </summary>
		public void SetModified()
		{
			Modified = true;
		}
	}
}
