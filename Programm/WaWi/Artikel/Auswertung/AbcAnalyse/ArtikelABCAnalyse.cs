/*
 * Classifies article variants into classes A, B and C from their invoice and credit-note
 * positions, and stores the result in the MySQL temporary table ArtikelAbcZuordnung, which exists
 * only for the current connection. The public properties hold the filters and thresholds.
 * AnalyseDurchführen reads them, builds one aggregated row per variant through GetQueryEinfach,
 * and then either compares each value with fixed thresholds or accumulates values in descending
 * order against limits derived from GesamtwertErrechnen or GesamtrohertragBerechnen. GetQuery
 * reads one class back from that table, and Übernehmen writes the new classes into Varianten.aABC.
 * DeleteTempTable drops the table, and that must happen before AnalyseDurchführen runs again on
 * the same connection, because the CREATE fails if the table already exists.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using Tools;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;
namespace WaWi.Artikel.Auswertung.AbcAnalyse
{
	public class ArtikelABCAnalyse : IDatensatz, IDatabaseRow
	{
		/// <summary>
		/// Chooses which value ranks the variants: Rohertrag ranks by rohgewinn, any other value by
		/// umsatz (see SortCriteria).
		/// </summary>
		private AuswertungsArt auswertungsArt;

		private ZephirDate datumBis;

		private ZephirDate datumVon;

		private Kategorie kategorie;

		/// <summary>
		/// Verkauf selects Ausgangsrechnung plus GutschriftVK documents; every other value selects
		/// Eingangsrechnung plus GutschriftEK.
		/// </summary>
		private WaWiBereich wawiBereich;

		private BerechnungsArt berechnungsArt;

		private bool modified;

		/// <summary>
		/// In the simple mode this filters rows as the table is created; GetQuery and Übernehmen
		/// also apply it afterwards.
		/// </summary>
		private bool nurGeänderte;

		/// <summary>
		/// When set, every query also joins bill-of-materials positions, so the number range can
		/// match a component number as well as the variant's own number.
		/// </summary>
		private bool stücklistenAuflösen;

		/// <summary>
		/// Only the cumulative path of AnalyseDurchführen sets this and gesamtumsatz; the simple
		/// mode leaves both unchanged.
		/// </summary>
		private decimal gesamtrohertrag;

		private decimal gesamtumsatz;

		/// <summary>
		/// The meaning depends on BerechnungsArt: a percentage of the total, an absolute amount of
		/// the total, or a per-article threshold in the simple comparison.
		/// </summary>
		private decimal untergrenzeA;

		private decimal untergrenzeB;

		/// <summary>
		/// The number range is compared as text in SQL, so "10" sorts before "9".
		/// </summary>
		private string nummerBis;

		private string nummerVon;

		public Kategorie Kategorie
		{
			get
			{
				return kategorie;
			}
			set
			{
				kategorie = value;
			}
		}

		public BerechnungsArt BerechnungsArt
		{
			get
			{
				return berechnungsArt;
			}
			set
			{
				berechnungsArt = value;
			}
		}

		public WaWiBereich WaWiBereich
		{
			get
			{
				return wawiBereich;
			}
			set
			{
				wawiBereich = value;
			}
		}

		public AuswertungsArt AuswertungsArt
		{
			get
			{
				return auswertungsArt;
			}
			set
			{
				auswertungsArt = value;
			}
		}

		public ZephirDate DatumBis
		{
			get
			{
				return datumBis;
			}
			set
			{
				datumBis = value;
			}
		}

		public ZephirDate DatumVon
		{
			get
			{
				return datumVon;
			}
			set
			{
				datumVon = value;
			}
		}

		/// <summary>
		/// Instances are never stored rows: IsNew is always false and ID is always 0.
		/// </summary>
		public bool IsNew => false;

		public bool Modified => modified;

		public bool NurGeänderte
		{
			get
			{
				return nurGeänderte;
			}
			set
			{
				nurGeänderte = value;
			}
		}

		public bool StücklistenAuflösen
		{
			get
			{
				return stücklistenAuflösen;
			}
			set
			{
				stücklistenAuflösen = value;
			}
		}

		public decimal Gesamtrohertrag => gesamtrohertrag;

		public decimal Gesamtumsatz => gesamtumsatz;

		public decimal UntergrenzeA
		{
			get
			{
				return untergrenzeA;
			}
			set
			{
				untergrenzeA = value;
			}
		}

		public decimal UntergrenzeB
		{
			get
			{
				return untergrenzeB;
			}
			set
			{
				untergrenzeB = value;
			}
		}

		public int ID => 0;

		public string NummerBis
		{
			get
			{
				return nummerBis;
			}
			set
			{
				nummerBis = value;
			}
		}

		public string NummerVon
		{
			get
			{
				return nummerVon;
			}
			set
			{
				nummerVon = value;
			}
		}

		/// <summary>
		/// Fills ArtikelAbcZuordnung according to BerechnungsArt; it throws before any SQL runs if
		/// the thresholds are inconsistent.
		/// </summary>
		public void AnalyseDurchführen()
		{
			if (BerechnungsArt == WaWi.Artikel.Auswertung.AbcAnalyse.BerechnungsArt.EinfacherUmsatzvergleich)
			{
				AnalyseDurchführenEinfachUmsatz();
				return;
			}
			// Both totals are computed even though only one of them is used, so both properties
			// are current afterwards.
			gesamtumsatz = GesamtwertErrechnen();
			gesamtrohertrag = GesamtrohertragBerechnen();
			decimal gesamtwert = ((AuswertungsArt == WaWi.Artikel.Auswertung.AbcAnalyse.AuswertungsArt.Rohertrag) ? gesamtrohertrag : gesamtumsatz);
			decimal grenzeA;
			decimal grenzeB;
			if (BerechnungsArt == WaWi.Artikel.Auswertung.AbcAnalyse.BerechnungsArt.ProzentualGesamtumsatz)
			{
				// Example: UntergrenzeA=70 and UntergrenzeB=20 pass (90 ≤ 100); with a total of
				// 2000 they give grenzeA=1400 and grenzeB=400.
				if (UntergrenzeA + UntergrenzeB > 100m)
				{
					throw new InvalidOperationException(Sprachtools.Translate("Die Summe Grenze A und Grenze B soll auf 100% kommen."));
				}
				grenzeA = gesamtwert * UntergrenzeA / 100m;
				grenzeB = gesamtwert * UntergrenzeB / 100m;
			}
			else
			{
				// Any mode other than the two cumulative ones and EinfacherUmsatzvergleich throws
				// without a message.
				if (BerechnungsArt != WaWi.Artikel.Auswertung.AbcAnalyse.BerechnungsArt.VomGesamtumsatz)
				{
					throw new InvalidOperationException();
				}
				// In this mode the thresholds are amounts, so together they may not exceed the
				// chosen total.
				if (UntergrenzeA + UntergrenzeB > gesamtwert)
				{
					throw new InvalidOperationException(Sprachtools.Translate("Die Summe Grenze A und Grenze B soll auf den Gesamtumsatz kommen."));
				}
				grenzeA = UntergrenzeA;
				grenzeB = UntergrenzeB;
			}
			DbConnection.Current.nonquery("SET @summe=0");
			// The running total depends on the user variable being reset first and on the inner
			// ORDER BY ... DESC, so items are accumulated from the largest value down. An item is
			// 'A' while the cumulative sum is still within grenzeA, 'B' while it is within grenzeA+grenzeB,
			// and 'C' after that. For example, with a total of 1000, A=80 and B=15 in percent
			// mode, grenzeA=800 and grenzeB=150. Items pushing the running sum up to 800 are A, up to
			// 950 are B, and the rest are C.
			string text = "CREATE TEMPORARY TABLE ArtikelAbcZuordnung SELECT *, @summe:=@summe+" + SortCriteria() + " AS counter,IF (@summe<=" + DbTools.ValueToDBValue(grenzeA) + ", 'A',IF (@summe<=" + DbTools.ValueToDBValue(grenzeB + grenzeA) + ", 'B', 'C')) AS newAbc FROM(";
			// The inner query is already grouped per variant; this layer sums again per artikelID
			// so the outer running sum sees one row per variant.
			text += "SELECT nummer, aBez, SUM(anzahlPos)AS anzahlPos, SUM(umsatz) AS umsatz,SUM(rohgewinn) AS rohgewinn, oldAbc, ArtikelID FROM(";
			text += GetQueryEinfach();
			text += ")AS zusammenfassung GROUP BY artikelID ";
			text = text + " ORDER BY " + SortCriteria() + " DESC)AS umsatzliste ";
			// @summe is compared after the item's own value is added, so the largest item alone
			// can miss class A. With grenzeA=800 and grenzeA+grenzeB=950, a first item of 900
			// gives @summe=900 and is classed B.
			DbConnection.Current.nonquery(text);
		}

		/// <summary>
		/// Classifies each variant by its own value, without a running sum. The thresholds are
		/// absolute, and A must be at least B.
		/// </summary>
		private void AnalyseDurchführenEinfachUmsatz()
		{
			// Uses a culture-sensitive string comparison. The check is skipped when NummerBis is
			// the empty string.
			if (NummerBis != "" && string.Compare(NummerVon, NummerBis) > 0)
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Nummer Von darf nicht größer als Nummer Bis sein"));
			}
			if (DatumVon != null && DatumBis != null && DatumVon > DatumBis)
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Datum Von darf nicht größer als Datum Bis sein"));
			}
			if (UntergrenzeB > UntergrenzeA)
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Untergrenze B darf nicht größer als Untergrenze A sein"));
			}
			// Example with UntergrenzeB=1000 and UntergrenzeA=5000: a value of 800 is C, 3000 is
			// B, and 5000 is A, because the tests use a strict less-than.
			string text = "CREATE TEMPORARY TABLE ArtikelAbcZuordnung SELECT nummer, aBez, anzahlPos, SUM(umsatz) AS umsatz, SUM(rohgewinn) AS rohgewinn, oldAbc,ArtikelID,\tIF (" + SortCriteria() + "<" + DbTools.ValueToDBValue(UntergrenzeB) + ", 'C', IF (" + SortCriteria() + "<" + DbTools.ValueToDBValue(UntergrenzeA) + ", 'B', 'A')) AS newABC FROM(";
			text += GetQueryEinfach();
			text += ")AS umsatzliste GROUP BY artikelID";
			// The filter is applied as the table is created, so unchanged variants never enter the
			// table in this mode.
			if (nurGeänderte)
			{
				text += " HAVING newABC!=oldAbc ";
			}
			DbConnection.Current.nonquery(text);
		}

		public void Delete()
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// IF EXISTS makes this harmless when no analysis has run on the connection.
		/// </summary>
		public void DeleteTempTable()
		{
			DbConnection.Current.nonquery("DROP TEMPORARY TABLE IF EXISTS ArtikelAbcZuordnung");
		}

		/// <summary>
		/// Returns a SELECT that yields one row per variant, with position count, revenue, gross
		/// profit, old class and variant ID. Both analysis modes embed it as a derived table.
		/// </summary>
		private string GetQueryEinfach()
		{
			WindowsControlLibrary.Belege.BelegTyp rechnungTyp;
			WindowsControlLibrary.Belege.BelegTyp gutschriftTyp;
			if (wawiBereich == WaWiBereich.Verkauf)
			{
				rechnungTyp = WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung;
				gutschriftTyp = WindowsControlLibrary.Belege.BelegTyp.GutschriftVK;
			}
			else
			{
				rechnungTyp = WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung;
				gutschriftTyp = WindowsControlLibrary.Belege.BelegTyp.GutschriftEK;
			}
			// The date filter on dateausgang comes from ZwischenTest in date mode, so the upper
			// bound covers the whole last day.
			string bedingung = "(eb.belegtyp=" + ((int)rechnungTyp).ToString() + " OR eb.belegtyp=" + ((int)gutschriftTyp).ToString() + ") " + ZwischenTest("eb.dateausgang", DatumVon, DatumBis, Datum: true) + " ";
			// A nonzero final-invoice total replaces the normal position total. Only the
			// BelegTyp.GutschriftVK type is sign-flipped here.
			string umsatz = " SUM(IF(eb.belegtyp=" + ((int)WindowsControlLibrary.Belege.BelegTyp.GutschriftVK).ToString() + ", -IF(eap.fpGesamtpreisSchlussrechnung <> 0, eap.fpGesamtpreisSchlussrechnung, eap.fpGesamtpreis), IF(eap.fpGesamtpreisSchlussrechnung <> 0, eap.fpGesamtpreisSchlussrechnung, eap.fpGesamtpreis))) ";
			// Gross profit uses the same sign rule as umsatz, negating only GutschriftVK
			// positions.
			string rohgewinn = " SUM(IF(eb.belegtyp=" + ((int)WindowsControlLibrary.Belege.BelegTyp.GutschriftVK).ToString() + ", -eap.fpRohertrag,eap.fpRohertrag)) ";
			// COUNT(v.VariantenID) counts the joined position rows per variant and becomes
			// anzahlPos.
			string query = "SELECT  v.aArtikelNummer AS nummer, v.aBez, COUNT(v.VariantenID) AS anzahlPos, " + umsatz + " AS umsatz, " + rohgewinn + " AS rohgewinn, v.aABC AS oldAbc,v.VariantenID AS ArtikelID FROM einkaufbeleg eb JOIN einkaufartikelpositionen eap ON eap.BelegID=eb.belegID JOIN bestellungartikelpositionen bap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID";
			query += " JOIN Varianten v ON v.variantenID=bap.ArtikelID ";
			if (StücklistenAuflösen)
			{
				query += " LEFT JOIN Stuecklisten s ON bap.StuecklisteID = s.StuecklistenID LEFT JOIN stklst_positionen spos ON s.StuecklistenID = spos.StuecklistenID";
			}
			if (Kategorie != null)
			{
				// An inner join, so variants whose base article is not assigned to this category
				// ID are dropped entirely.
				query = query + " JOIN ArtikelKategorienzuordnung akz ON v.BasisArtikelID=akz.BasisArtikelID JOIN Kategorien kat ON akz.KategorienID=kat.KategorienID AND kat.KategorienID=" + Kategorie.ID.ToString();
			}
			query = query + " WHERE " + bedingung;
			if (!string.IsNullOrEmpty(NummerVon) || !string.IsNullOrEmpty(NummerBis))
			{
				// Example with NummerVon="100", NummerBis="" and bills of materials resolved: the
				// appended text becomes " AND ((v.aArtikelnummer >='100') OR (spos.art = n AND
				// (spos.aArtikelnummer >='100')))", where n is the Artikel position type.
				query = query + " AND ((" + (string.IsNullOrEmpty(NummerVon) ? "" : ("v.aArtikelnummer >='" + SqlEscape(NummerVon) + "'")) + ((!string.IsNullOrEmpty(NummerBis)) ? (" " + ((!string.IsNullOrEmpty(NummerVon)) ? " AND " : "") + "v.aArtikelnummer <='" + SqlEscape(NummerBis) + "'") : "");
				query += ")";
				if (StücklistenAuflösen)
				{
					// A component row of type Artikel that lies in the range also admits the
					// variant that contains it.
					query = query + " OR (spos.art = " + ((int)WindowsControlLibrary.Belege.PositionsTyp.Artikel).ToString() + " ";
					query = query + "AND (" + (string.IsNullOrEmpty(NummerVon) ? "" : ("spos.aArtikelnummer >='" + SqlEscape(NummerVon) + "'")) + ((!string.IsNullOrEmpty(NummerBis)) ? (" " + ((!string.IsNullOrEmpty(NummerVon)) ? " AND " : "") + "spos.aArtikelnummer <='" + SqlEscape(NummerBis) + "'") : "");
					query += "))";
				}
				query += ")";
			}
			query += " GROUP BY v.VariantenID ";
			query += " HAVING anzahlPos!=0";
			return query;
		}

		/// <summary>
		/// Returns the gross profit of the invoice type minus that of the credit-note type for the
		/// current filters. It builds the same join and number-range filter as GetQueryEinfach,
		/// once per document type.
		/// </summary>
		private decimal GesamtrohertragBerechnen()
		{
			WindowsControlLibrary.Belege.BelegTyp rechnungTyp;
			WindowsControlLibrary.Belege.BelegTyp gutschriftTyp;
			if (wawiBereich == WaWiBereich.Verkauf)
			{
				rechnungTyp = WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung;
				gutschriftTyp = WindowsControlLibrary.Belege.BelegTyp.GutschriftVK;
			}
			else
			{
				rechnungTyp = WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung;
				gutschriftTyp = WindowsControlLibrary.Belege.BelegTyp.GutschriftEK;
			}
			string bedingungRechnung = "b1.belegtyp=" + ((int)rechnungTyp).ToString() + " " + ZwischenTest("b1.dateausgang", DatumVon, DatumBis, Datum: true);
			string bedingungGutschrift = "b2.belegtyp=" + ((int)gutschriftTyp).ToString() + " " + ZwischenTest("b2.dateausgang", DatumVon, DatumBis, Datum: true);
			string kategorieJoin = "";
			if (Kategorie != null)
			{
				kategorieJoin = kategorieJoin + " JOIN ArtikelKategorienzuordnung akz ON v.BasisArtikelID=akz.BasisArtikelID JOIN Kategorien kat ON akz.KategorienID=kat.KategorienID AND kat.KategorienID=" + Kategorie.ID.ToString();
			}
			// IFNULL turns an empty document set into 0, so the subtraction still yields a number
			// when one side has no rows.
			string query = "SELECT IFNULL((SELECT SUM(gesamt) FROM (SELECT SUM(eap.fpRohertrag) AS gesamt  FROM einkaufbeleg b1 JOIN einkaufartikelpositionen eap ON eap.BelegID=b1.belegID JOIN bestellungartikelpositionen bap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID JOIN Varianten v ON v.variantenID=bap.ArtikelID " + kategorieJoin;
			if (StücklistenAuflösen)
			{
				query += " LEFT JOIN Stuecklisten s ON bap.StuecklisteID = s.StuecklistenID LEFT JOIN stklst_positionen spos ON s.StuecklistenID = spos.StuecklistenID";
			}
			query = query + " WHERE " + bedingungRechnung;
			if (!string.IsNullOrEmpty(NummerVon) || !string.IsNullOrEmpty(NummerBis))
			{
				query = query + " AND ((" + (string.IsNullOrEmpty(NummerVon) ? "" : ("v.aArtikelnummer >='" + SqlEscape(NummerVon) + "'")) + ((!string.IsNullOrEmpty(NummerBis)) ? (" " + ((!string.IsNullOrEmpty(NummerVon)) ? " AND " : "") + "v.aArtikelnummer <='" + SqlEscape(NummerBis) + "'") : "");
				query += ")";
				if (StücklistenAuflösen)
				{
					query = query + " OR (spos.art = " + ((int)WindowsControlLibrary.Belege.PositionsTyp.Artikel).ToString() + " ";
					query = query + "AND (" + (string.IsNullOrEmpty(NummerVon) ? "" : ("spos.aArtikelnummer >='" + SqlEscape(NummerVon) + "'")) + ((!string.IsNullOrEmpty(NummerBis)) ? (" " + ((!string.IsNullOrEmpty(NummerVon)) ? " AND " : "") + "spos.aArtikelnummer <='" + SqlEscape(NummerBis) + "'") : "");
					query += "))";
				}
				query += ")";
			}
			// Credit notes are subtracted here for both areas. Example: invoice profit 5000 and
			// credit-note profit 300 give 4700.
			query = query + " GROUP BY v.VariantenID) AS liste),0) -\tIFNULL((SELECT SUM(gesamt) FROM ( SELECT SUM(eap.fpRohertrag) AS gesamt FROM einkaufbeleg b2 JOIN einkaufartikelpositionen eap ON eap.BelegID=b2.belegID JOIN bestellungartikelpositionen bap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID JOIN Varianten v ON v.variantenID=bap.ArtikelID " + kategorieJoin;
			if (StücklistenAuflösen)
			{
				query += " LEFT JOIN Stuecklisten s ON bap.StuecklisteID = s.StuecklistenID LEFT JOIN stklst_positionen spos ON s.StuecklistenID = spos.StuecklistenID";
			}
			query = query + " WHERE " + bedingungGutschrift;
			if (!string.IsNullOrEmpty(NummerVon) || !string.IsNullOrEmpty(NummerBis))
			{
				query = query + " AND ((" + (string.IsNullOrEmpty(NummerVon) ? "" : ("v.aArtikelnummer >='" + SqlEscape(NummerVon) + "'")) + ((!string.IsNullOrEmpty(NummerBis)) ? (" " + ((!string.IsNullOrEmpty(NummerVon)) ? " AND " : "") + "v.aArtikelnummer <='" + SqlEscape(NummerBis) + "'") : "");
				query += ")";
				if (StücklistenAuflösen)
				{
					query = query + " OR (spos.art = " + ((int)WindowsControlLibrary.Belege.PositionsTyp.Artikel).ToString() + " ";
					query = query + "AND (" + (string.IsNullOrEmpty(NummerVon) ? "" : ("spos.aArtikelnummer >='" + SqlEscape(NummerVon) + "'")) + ((!string.IsNullOrEmpty(NummerBis)) ? (" " + ((!string.IsNullOrEmpty(NummerVon)) ? " AND " : "") + "spos.aArtikelnummer <='" + SqlEscape(NummerBis) + "'") : "");
					query += "))";
				}
				query += ")";
			}
			query += " GROUP BY v.VariantenID) AS liste),0)";
			string ergebnis = DbConnection.Current.gettext(query);
			// gettext may return null; that is mapped to 0 instead of being parsed.
			if (ergebnis == null)
			{
				return 0m;
			}
			return decimal.Parse(ergebnis);
		}

		/// <summary>
		/// Same structure as GesamtrohertragBerechnen, but it sums the position totals, preferring
		/// fpGesamtpreisSchlussrechnung when it is nonzero.
		/// </summary>
		private decimal GesamtwertErrechnen()
		{
			WindowsControlLibrary.Belege.BelegTyp rechnungTyp;
			WindowsControlLibrary.Belege.BelegTyp gutschriftTyp;
			if (wawiBereich == WaWiBereich.Verkauf)
			{
				rechnungTyp = WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung;
				gutschriftTyp = WindowsControlLibrary.Belege.BelegTyp.GutschriftVK;
			}
			else
			{
				rechnungTyp = WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung;
				gutschriftTyp = WindowsControlLibrary.Belege.BelegTyp.GutschriftEK;
			}
			string bedingungRechnung = "b1.belegtyp=" + ((int)rechnungTyp).ToString() + " " + ZwischenTest("b1.dateausgang", DatumVon, DatumBis, Datum: true);
			string bedingungGutschrift = "b2.belegtyp=" + ((int)gutschriftTyp).ToString() + " " + ZwischenTest("b2.dateausgang", DatumVon, DatumBis, Datum: true);
			string kategorieJoin = "";
			if (Kategorie != null)
			{
				kategorieJoin = kategorieJoin + " JOIN ArtikelKategorienzuordnung akz ON v.BasisArtikelID=akz.BasisArtikelID JOIN Kategorien kat ON akz.KategorienID=kat.KategorienID AND kat.KategorienID=" + Kategorie.ID.ToString();
			}
			string query = "SELECT IFNULL((SELECT SUM(gesamt) FROM (SELECT SUM(IF(eap.fpGesamtpreisSchlussrechnung <> 0, eap.fpGesamtpreisSchlussrechnung, eap.fpGesamtpreis)) AS gesamt  FROM einkaufbeleg b1 JOIN einkaufartikelpositionen eap ON eap.BelegID=b1.belegID JOIN bestellungartikelpositionen bap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID JOIN Varianten v ON v.variantenID=bap.ArtikelID " + kategorieJoin;
			if (StücklistenAuflösen)
			{
				query += " LEFT JOIN Stuecklisten s ON bap.StuecklisteID = s.StuecklistenID LEFT JOIN stklst_positionen spos ON s.StuecklistenID = spos.StuecklistenID";
			}
			query = query + " WHERE " + bedingungRechnung;
			if (!string.IsNullOrEmpty(NummerVon) || !string.IsNullOrEmpty(NummerBis))
			{
				query = query + " AND ((" + (string.IsNullOrEmpty(NummerVon) ? "" : ("v.aArtikelnummer >='" + SqlEscape(NummerVon) + "'")) + ((!string.IsNullOrEmpty(NummerBis)) ? (" " + ((!string.IsNullOrEmpty(NummerVon)) ? " AND " : "") + "v.aArtikelnummer <='" + SqlEscape(NummerBis) + "'") : "");
				query += ")";
				if (StücklistenAuflösen)
				{
					query = query + " OR (spos.art = " + ((int)WindowsControlLibrary.Belege.PositionsTyp.Artikel).ToString() + " ";
					query = query + "AND (" + (string.IsNullOrEmpty(NummerVon) ? "" : ("spos.aArtikelnummer >='" + SqlEscape(NummerVon) + "'")) + ((!string.IsNullOrEmpty(NummerBis)) ? (" " + ((!string.IsNullOrEmpty(NummerVon)) ? " AND " : "") + "spos.aArtikelnummer <='" + SqlEscape(NummerBis) + "'") : "");
					query += "))";
				}
				query += ")";
			}
			query = query + " GROUP BY v.VariantenID) AS liste),0) -\tIFNULL((SELECT SUM(gesamt) FROM ( SELECT SUM(IF(eap.fpGesamtpreisSchlussrechnung <> 0, eap.fpGesamtpreisSchlussrechnung, eap.fpGesamtpreis)) AS gesamt FROM einkaufbeleg b2 JOIN einkaufartikelpositionen eap ON eap.BelegID=b2.belegID JOIN bestellungartikelpositionen bap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID JOIN Varianten v ON v.variantenID=bap.ArtikelID " + kategorieJoin;
			if (StücklistenAuflösen)
			{
				query += " LEFT JOIN Stuecklisten s ON bap.StuecklisteID = s.StuecklistenID LEFT JOIN stklst_positionen spos ON s.StuecklistenID = spos.StuecklistenID";
			}
			query = query + " WHERE " + bedingungGutschrift;
			if (!string.IsNullOrEmpty(NummerVon) || !string.IsNullOrEmpty(NummerBis))
			{
				query = query + " AND ((" + (string.IsNullOrEmpty(NummerVon) ? "" : ("v.aArtikelnummer >='" + SqlEscape(NummerVon) + "'")) + ((!string.IsNullOrEmpty(NummerBis)) ? (" " + ((!string.IsNullOrEmpty(NummerVon)) ? " AND " : "") + "v.aArtikelnummer <='" + SqlEscape(NummerBis) + "'") : "");
				query += ")";
				if (StücklistenAuflösen)
				{
					query = query + " OR (spos.art = " + ((int)WindowsControlLibrary.Belege.PositionsTyp.Artikel).ToString() + " ";
					query = query + "AND (" + (string.IsNullOrEmpty(NummerVon) ? "" : ("spos.aArtikelnummer >='" + SqlEscape(NummerVon) + "'")) + ((!string.IsNullOrEmpty(NummerBis)) ? (" " + ((!string.IsNullOrEmpty(NummerVon)) ? " AND " : "") + "spos.aArtikelnummer <='" + SqlEscape(NummerBis) + "'") : "");
					query += "))";
				}
				query += ")";
			}
			query += " GROUP BY v.VariantenID) AS liste),0)";
			string ergebnis = DbConnection.Current.gettext(query);
			if (ergebnis == null)
			{
				return 0m;
			}
			return decimal.Parse(ergebnis);
		}

		/// <summary>
		/// Builds a SELECT over ArtikelAbcZuordnung for a single class letter. It only works after
		/// AnalyseDurchführen has created the table on the same connection.
		/// </summary>
		public string GetQuery(char ABC)
		{
			string text = "SELECT * FROM ArtikelAbcZuordnung kaz JOIN Varianten v ON v.VariantenID=kaz.ArtikelID ";
			if (Kategorie != null)
			{
				text = text + " JOIN ArtikelKategorienzuordnung akz ON v.BasisArtikelID=akz.BasisArtikelID JOIN Kategorien kat ON akz.KategorienID=kat.KategorienID AND kat.KategorienID=" + Kategorie.ID.ToString();
			}
			// Here the number range is checked only against the variant's own number, through
			// ZwischenTest in text mode.
			text = text + " WHERE newabc='" + SqlEscape(ABC.ToString()) + "'" + ZwischenTest("v.aArtikelnummer", NummerVon, NummerBis);
			if (nurGeänderte)
			{
				// Repeats the changed-only filter, so in the cumulative mode, whose table holds
				// every variant, only reclassified rows are returned.
				text += " AND oldABC!=newAbc";
			}
			return text;
		}

		/// <summary>
		/// True for null, an empty string or a boxed int 0; a decimal 0m does not equal int 0 and
		/// yields false.
		/// </summary>
		private bool IsNullOrEmpty(object Obj)
		{
			if (Obj == null || Obj.Equals("") || Obj.Equals(0))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Discard, Save and SetModified only set the modified flag; nothing is read from or
		/// written to the database.
		/// </summary>
		public void Discard()
		{
			modified = false;
		}

		public void Save()
		{
			modified = false;
		}

		public void SetModified()
		{
			modified = true;
		}

		/// <summary>
		/// The returned column name is spliced into SQL as a running-sum addend, a comparison and
		/// an ORDER BY. The trailing space separates it from the text that follows.
		/// </summary>
		public string SortCriteria()
		{
			if (AuswertungsArt == WaWi.Artikel.Auswertung.AbcAnalyse.AuswertungsArt.Rohertrag)
			{
				return "rohgewinn ";
			}
			return "umsatz ";
		}

		/// <summary>
		/// A multi-table UPDATE that copies newABC into Varianten.aABC for every variant in the
		/// temporary table, or only for reclassified ones when NurGeänderte is set.
		/// </summary>
		public void Übernehmen()
		{
			string text = "UPDATE Varianten v, ArtikelAbcZuordnung aaz  SET v.aABC = aaz.newABC  WHERE aaz.ArtikelID=v.VariantenID ";
			if (nurGeänderte)
			{
				text += " AND aaz.oldABC!=aaz.newAbc";
			}
			DbConnection.Current.nonquery(text);
		}

		/// <summary>
		/// Returns zero, one or two " AND" conditions for the field. In date mode a bound is used
		/// when it is not null; otherwise it is used when its text is not empty.
		/// </summary>
		private string ZwischenTest(string Feldname, object Von, object Bis, bool Datum = false)
		{
			string text = "";
			if ((Datum && Von != null) || (!Datum && !string.IsNullOrEmpty(Von?.ToString())))
			{
				// Example in text mode: ("v.aArtikelnummer", "A1", "") gives " AND
				// v.aArtikelnummer>='A1'", and no upper condition.
				text = text + " AND " + Feldname + ">='" + SqlEscape(Von.ToString()) + "'";
			}
			if ((Datum && Bis != null) || (!Datum && !string.IsNullOrEmpty(Bis?.ToString())))
			{
				// In date mode 23:59:59 is appended to the upper bound's text, so rows timed later
				// on that last day still fall within the range.
				text = text + " AND " + Feldname + "<='" + SqlEscape(Bis.ToString()) + (Datum ? " 23:59:59" : "") + "'";
			}
			return text;
		}

		/// <summary>
		/// Doubles backslashes and single quotes for use inside a single-quoted SQL literal, so
		/// O'Neil becomes O''Neil; null is returned unchanged.
		/// </summary>
		private static string SqlEscape(string value)
		{
			if (value == null)
			{
				return null;
			}
			return value.Replace("\\", "\\\\").Replace("'", "''");
		}
	}
}
