/*
 * Builds print previews for asset accounting: a depreciation schedule for one asset, and three
 * variants of an asset register. Each method fills an in-memory DataSet holding one DataTable
 * whose column names are the field names the form reads. It computes the row values from an
 * AbschreibungsplanListe built for each asset and adds FormParam parameters such as the period
 * text, the tenant name and the user's ISO language. It then calls PreviewForm.Laden with a
 * module, a mask and a submask. The register methods rewrite the caller's SQL so that it selects
 * only the asset ID and account number, load each Anlagengut by ID, and walk its depreciation
 * periods several times to sum additions, disposals, depreciation and book values up to a cut-off.
 * NormMonat truncates dates to the first of their month so that month comparisons ignore day and
 * time.
 */
namespace AnlagenBuchhaltung.Abschreibungsplan
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Linq;
	using AnlagenBuchhaltung.AnlagenGüter;
	using DatabaseLibrary;
	using FormularModul;
	using static FormularModul.Formularmasken;
	using WindowsControlLibrary;
	using WindowsControlLibrary.Base;
	using WindowsControlLibrary.Benutzerverwaltung;
	using WindowsControlLibrary.Globalization;
	using WindowsControlLibrary.Misc;
	using WindowsControlLibrary.Mandanten;

	/// <summary>
	/// Holds only static methods and no fields, so each call builds its own DataSet and preview and
	/// shares nothing with other calls.
	/// </summary>
	public class AnlagespiegelDruck
    {
	    /// <summary>
	    /// Builds one table row per period of the asset's plan. The plan is monthly when Monatlich
	    /// is true and yearly otherwise, and the same flag picks the monthly or yearly submask at
	    /// the end, so the two always match.
	    /// </summary>
	    public static PreviewForm Abschreibungsplan(Anlagengut anlagengut, bool Monatlich)
		{
			// Data Object anlegen
			var anlageDaten = new DataSet("Abschreibungsplan");

			// DataTable anlegen
			var absplanTabelle = new DataTable("Abschreibungsplan");
			// These column names are the field names the report form binds to, so renaming one
			// breaks the form. The DataColumn objects are kept in locals so that rows are indexed
			// by column object rather than by string.
			var periode = absplanTabelle.Columns.Add("Periode", typeof(string));
			var ahkColumn = absplanTabelle.Columns.Add("Anschaffungskosten", typeof(decimal));
			var methode = absplanTabelle.Columns.Add("AfaArt", typeof(string));
			var zustg = absplanTabelle.Columns.Add("Zugänge", typeof(decimal));
			var abgang = absplanTabelle.Columns.Add("Abgänge", typeof(decimal));
			var zuschr = absplanTabelle.Columns.Add("Zuschreibungen", typeof(decimal));
			var sondafa = absplanTabelle.Columns.Add("Sonder-Afa", typeof(decimal));
			var apfa = absplanTabelle.Columns.Add("Außerplanmäßig", typeof(decimal));
			var abschr = absplanTabelle.Columns.Add("Abschreibungen", typeof(decimal));
			var rbuchwert = absplanTabelle.Columns.Add("Restbuchwert", typeof(decimal));
			anlageDaten.Tables.Add(absplanTabelle);

			// AbschreibungsplanListe anlegen
			AbschreibungsplanListe absplanListe;

			// The list computes all periods from the asset; the period type chosen here decides
			// whether AbschreibungsPerioden holds months or years.
			if (Monatlich) absplanListe = new AbschreibungsplanListe(anlagengut, PeriodenTyp.Monatlich);
			else absplanListe = new AbschreibungsplanListe(anlagengut, PeriodenTyp.Jährlich);

			// Stays keineAbschreibung when the plan has no periods, which leads to the zero
			// Afa-Satz branch below.
			AbschreibungsMethode absplanMethode = AbschreibungsMethode.keineAbschreibung;

			// DataRows angelegen
			int count = 0;
			foreach (AbschreibungsPeriode absplan in absplanListe.AbschreibungsPerioden)
			{
				var row = absplanTabelle.NewRow();
				// The label is the month and year zero-padded and separated by a slash; for
				// example, Monat 3 and Jahr 2021 give "03/2021".
				row[periode] = absplan.Monat.ToString("00") + "/" + absplan.Jahr.ToString("0000");
				row[ahkColumn] = absplan.Anschaffungskosten;
				// A period with no ordinary depreciation amount shows an empty method text instead
				// of the method name.
				row[methode] = absplan.Abschreibungsbetrag == decimal.Zero ? "" : absplan.Methode.Bezeichnung;
				row[zustg] = absplan.Zugänge;
				row[abgang] = absplan.Abgänge;
				row[zuschr] = absplan.Zuschreibungen;
				row[abschr] = absplan.Abschreibungsbetrag;
				// The Außerplanmäßig and Sonder-Afa columns are filled from separate period
				// properties. Ordinary depreciation goes into Abschreibungen only.
				row[apfa] = absplan.AußerplanmäßgigeAbschreibungen;
				row[sondafa] = absplan.Sonderabschreibungen;
				row[rbuchwert] = absplan.Buchwert;

				// Rows keep the plan's period order, because the table is filled in the order the
				// list yields its periods.
				absplanTabelle.Rows.Add(row);

				// Only the method of the first period is kept. It decides which Afa-Satz parameter
				// the form receives.
				if (count == 0)
				{
					absplanMethode = absplan.Methode;
				}
				count++;
			}

			// Parameterliste füllen
			var parameter = new ArrayList
            {
                new FormParam("Inventarnummer", anlagengut.InventarNr),
                new FormParam("Bezeichnung", anlagengut.Bezeichnung),
                new FormParam("Laufzeit", anlagengut.Nutzungsdauer),
                new FormParam("iso_sprache", User.Current.Sprache.IsoCode.Code)
            };

			if (absplanMethode == AbschreibungsMethode.degressiv)
			{
				// For declining-balance depreciation the asset's stored rate is passed unchanged.
				parameter.Add(new FormParam("Afa-Satz", anlagengut.AfaSatzDegressiv));
			}
			else if (absplanMethode == AbschreibungsMethode.linear && anlagengut.Nutzungsdauer != 0)
			{
				// The linear rate is a yearly percentage derived from the useful life in months,
				// computed as 1200 / months and rounded to two places. For example, 60 months give
				// 20.0 and 36 months give 33.33.
				parameter.Add(new FormParam("Afa-Satz", Math.Round(1200.0 / anlagengut.NutzungsdauerMonate, 2)));
			}
			else
			{
				// Any other method, and a plan without periods, pass a rate of 0.
				parameter.Add(new FormParam("Afa-Satz", 0));
			}

			// PreviewForm anlegen
			var preview = new PreviewForm
			{
				DataSet = anlageDaten,
				DatenbankAnmeldung = true,
				KomplettesDataSet = true
			};

			// Both calls pass identical arguments except for the submask, which must match the
			// period type used for the plan above.
			if (Monatlich)
				preview.Laden(
					ModulNummer.Rechnungswesen,
					Maske.Abschreibungsplan,
					SubMaske.AbschreibungsplanMonatlich, 0, null, -1, 0, false, true, parameter);
			else
				preview.Laden(
					ModulNummer.Rechnungswesen,
					Maske.Abschreibungsplan,
					SubMaske.AbschreibungsplanJährlich, 0, null, -1, 0, false, true, parameter);

			// PreviewForm zurückgeben
			return preview;
		}


	    /// <summary>
	    /// Indicates the suppression of fully deducted capital goods, which were scuttled or otherwiese depreciated
	    /// </summary>        
	    public static PreviewForm Anlagespiegel(DateTime von, DateTime bis, string query, bool verschrottungBerücksichtigen)
		{
			// Data Object anlegen
			var anlageDaten = new DataSet("Anlagespiegel");

			// DataTable anlegen
			var anlageTabelle = new DataTable("Anlagespiegel");
			// Same columns as the month overload, plus Vollabgang. Rows are computed for the range
			// von to bis, and only assets bought within that range are considered.
			var invNrColumn = anlageTabelle.Columns.Add("Inventarnummer", typeof(string));
			var bezeichnung = anlageTabelle.Columns.Add("Bezeichnung", typeof(string));
			var datumColumn = anlageTabelle.Columns.Add("Anschaffungsdatum", typeof(DateTime));
			var ahkColumn = anlageTabelle.Columns.Add("Anschaffungskosten", typeof(decimal));
			var nutzDauerColumn = anlageTabelle.Columns.Add("Laufzeit", typeof(int));
			var afaSatzColumn = anlageTabelle.Columns.Add("AfaSatz", typeof(decimal));
			var methode = anlageTabelle.Columns.Add("AfaArt", typeof(string));
			var zugangColumn = anlageTabelle.Columns.Add("Zugänge", typeof(decimal));
			var abgangColumn = anlageTabelle.Columns.Add("Abgänge", typeof(decimal));
			// Set when the asset counts as fully disposed of, by sale or scrapping, by the end of
			// the range.
			var vollabgangColumn = anlageTabelle.Columns.Add("Vollabgang", typeof(bool));
			var zuschreibungenColumn = anlageTabelle.Columns.Add("Zuschreibungen", typeof(decimal));
			var abschreibungenColumn = anlageTabelle.Columns.Add("Abschreibungen", typeof(decimal));
			var rbwVorperiodeColumn = anlageTabelle.Columns.Add("RestbuchwertVorperiode", typeof(decimal));
			var rbwColumn = anlageTabelle.Columns.Add("Restbuchwert", typeof(decimal));
			var abschrPeriodeColumn = anlageTabelle.Columns.Add("AbschreibungenPeriode", typeof(decimal));
			var AnlageKontoColumn = anlageTabelle.Columns.Add("Anlagekonto", typeof(int));
			var KategorieColumn = anlageTabelle.Columns.Add("Kategorie", typeof(string));
			var UnterkategorieColumn = anlageTabelle.Columns.Add("Unterkategorie", typeof(string));
			anlageDaten.Tables.Add(anlageTabelle);

			// Keeps everything from the first " FROM " of the caller's query onwards, using a
			// case-sensitive search, and replaces the select list with the asset ID and the
			// account number. The FROM part must therefore provide the alias sk with a Nummer
			// column. Because an ORDER BY is appended, the kept part must not end with one. If "
			// FROM " is not found, IndexOf returns -1 and Substring throws.
			query = string.Concat(
				"SELECT a.AnlagegutID, sk.Nummer ", query.Substring(query.IndexOf(" FROM ")),
				" ORDER BY sk.Nummer ASC, dateKaufdatum ASC");

			// Daten füllen
			using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(query))
			{
				// Each reader row stands for one asset, which is loaded again by its ID. Assets
				// that were scrapped outside the range (when that check is requested), or bought
				// outside it, are skipped before any plan is built.
				while (dr.Read())
				{
					// Anlagegut anlegen
					var anlageGut = new Anlagengut(dr.GetInt32("AnlagegutID"));

					// Pruefen ob verschrottet wurde
					bool bVerschrottet = verschrottungBerücksichtigen && anlageGut.AbZuschreibungen.Any(abzu => 
						abzu.AbZuschrArt == AbZuschreibungsArt.Verschrottung && !abzu.AbZuschrDate.Datum.Zwischen(von, bis));

					// Anlagegut muss im Zeitraum angeschafft worden sein
					if (anlageGut.DateKaufdatum >= von && anlageGut.DateKaufdatum <= bis && !bVerschrottet)
					{
						// AbschreibungsPlan anlegen
						var absplanListe = new AbschreibungsplanListe(anlageGut, bis.Month == 0 ? PeriodenTyp.Jährlich : PeriodenTyp.Monatlich);
						// Every sale or scrapping entry sets VollabgangDatum, so when there are
						// several, the last one in list order wins. This date is checked against
						// bis further down to zero the book value.
						foreach (var absplan in anlageGut.AbZuschreibungen)
						{
							// Datum aktualisieren falls der Gegenstand verkauft oder verschrottet wurde
							if (absplan.AbZuschrArt == AbZuschreibungsArt.Verkauf || absplan.AbZuschrArt == AbZuschreibungsArt.Verschrottung)
							{
								anlageGut.VollabgangDatum = absplan.dateAbZuschr;
							}
						}

						// Accumulators for one asset. They are declared inside the reader loop, so
						// each asset starts from zero.
						decimal zugang = 0;
						decimal abgang = 0;
						decimal zuschreibungen = 0;
						decimal abschreibungen = 0;
						decimal rbw = 0;
						decimal rbwVorPeriode = 0;
						decimal abschreibungenPeriode = 0;
						decimal anschaffungskosten = 0;
						bool vollabgang = false;

						// Werte kalkulieren
						foreach (var absplan in absplanListe.AbschreibungsPerioden)
						{
							// Additions, disposals and period depreciation count only for periods
							// in the years von.Year to bis.Year. In bis's year, only months up to
							// bis.Month count. For example, with von = 15.03.2020 and bis =
							// 30.06.2021 on a monthly plan, periods from 01/2020 to 06/2021 are
							// summed.
							if (absplan.Jahr >= von.Year && absplan.Jahr <= bis.Year)
							{
								if (absplan.Jahr == bis.Year)
								{
									if (absplan.Monat <= bis.Month)
									{
										// Gegenstand wurde verschrottet - Wert und Zugang auf ANK und Abgang auf 0 setzen
										if (absplan.Verschrottung > decimal.Zero || absplan.Verkauf > decimal.Zero)
										{
											// A period carrying a scrapping or sale amount counts
											// as a full disposal. The disposal becomes the full
											// acquisition cost, the disposal date moves to that
											// period's month, and the loop stops, so later periods
											// add nothing.
											abgang = anlageGut.Anschaffungskosten;
											vollabgang = true;
											anlageGut.VollabgangDatum = new DateTime(absplan.Jahr, absplan.Monat, 1);
											break;
										}

										abgang += absplan.Abgänge;
										zugang += absplan.Zugänge;
										abschreibungenPeriode += absplan.Abschreibungsbetrag;
										// Holds the acquisition cost of the last counted period;
										// this is the value printed in the row, not the asset's
										// own cost.
										anschaffungskosten = absplan.Anschaffungskosten;
									}
								}
								else
								{
									// Gegenstand wurde verschrottet - Wert und Zugang auf ANK und Abgang auf 0 setzen
									if (absplan.Verschrottung > decimal.Zero || absplan.Verkauf > decimal.Zero)
									{
										abgang = anlageGut.Anschaffungskosten;
										vollabgang = true;
										anlageGut.VollabgangDatum = new DateTime(absplan.Jahr, absplan.Monat, 1);
										break;
									}

									abgang += absplan.Abgänge;
									zugang += absplan.Zugänge;
									abschreibungenPeriode += absplan.Abschreibungsbetrag;
									anschaffungskosten = absplan.Anschaffungskosten;
								}
							}
						}

						// A second pass over the whole plan. It sums depreciation up to and
						// including bis's month. rbw ends as the book value of the bis period, or
						// of the last period if the plan stops earlier. rbwVorPeriode ends as the
						// value of the period just before the bis period. Write-ups are taken from
						// the bis period only.
						foreach (var absplan in absplanListe.AbschreibungsPerioden)
						{
							if (absplan.Jahr < bis.Year || (absplan.Jahr == bis.Year && absplan.Monat <= bis.Month))
							{
								abschreibungen += absplan.Abschreibungsbetrag;
							}
							rbw = absplan.Buchwert;
							if (absplan.Jahr == bis.Year && absplan.Monat == bis.Month)
							{
								zuschreibungen = absplan.Zuschreibungen;
								break;
							}
							else
								rbwVorPeriode = absplan.Buchwert;
						}

						// Anschaffungskosten addieren falls das Anschaffungsjahr im List-Zeitraum liegt
						if (anlageGut.BeginnAbschreibung.Year >= von.Year && anlageGut.BeginnAbschreibung.Year <= bis.Year) zugang += anlageGut.Anschaffungskosten;

						// Immediately before this, the asset's acquisition cost is added to zugang
						// when depreciation started in a year of the range. An asset with zero
						// Restwert whose depreciation ended before bis's month gets no row. For
						// example, with bis = 30.06.2021, an end of 03/2021 hides the asset and an
						// end of 06/2021 shows it.
						bool zeigeNaechsteZeile = true;
						if (anlageGut.Restwert == decimal.Zero && anlageGut.EndeAbschreibung.Year < bis.Year) zeigeNaechsteZeile = false;
						if (anlageGut.Restwert == decimal.Zero && anlageGut.EndeAbschreibung.Year == bis.Year && anlageGut.EndeAbschreibung.Month < bis.Month) zeigeNaechsteZeile = false;

						// A disposal dated in or before bis's month zeroes the book value and sets
						// the full-disposal flag, even when the period loop did not reach that
						// period. Without a disposal date, DateTime.MaxValue keeps the test false.
						// Both sides are month-normalized, so the day of the month is ignored.
						if ((anlageGut.VollabgangDatum != null ? NormMonat(anlageGut.VollabgangDatum.Datum) : DateTime.MaxValue) <= NormMonat(bis))
						{
							rbw = 0;
							vollabgang = true;
						}

						if (zeigeNaechsteZeile)
						{
							var row = anlageTabelle.NewRow();
							row[invNrColumn] = anlageGut.InventarNr;
							row[bezeichnung] = anlageGut.Bezeichnung;
							row[datumColumn] = anlageGut.BeginnAbschreibung;
							row[ahkColumn] = anschaffungskosten;
							row[nutzDauerColumn] = anlageGut.Nutzungsdauer;
							// The rate and method shown are those the asset reports for bis's
							// year.
							row[afaSatzColumn] = anlageGut.GetAfaSatz(bis.Year);
							row[zugangColumn] = zugang;
							row[abgangColumn] = abgang;
							row[vollabgangColumn] = vollabgang;
							row[zuschreibungenColumn] = zuschreibungen;
							row[abschreibungenColumn] = abschreibungen;
							row[abschrPeriodeColumn] = abschreibungenPeriode;
							row[rbwColumn] = rbw;
							row[rbwVorperiodeColumn] = rbwVorPeriode;
							// The account number comes from the reader row and falls back to 0
							// when it is NULL.
							row[AnlageKontoColumn] = dr.GetNullsafeInt("Nummer", 0);
							// The main category is the parent of the asset's category, and the
							// subcategory is the category itself.
							row[KategorieColumn] = anlageGut.Kategorie.GetParent().KategorieName;
							row[UnterkategorieColumn] = anlageGut.Kategorie.KategorieName;

							string methodString = "";
							// Maps method IDs to translated short labels. ID 3, and any ID not
							// listed, leave the text empty.
							switch (anlageGut.GetAbschreibungsMethode(bis.Year).ID)
							{
								case 0:
									methodString = Sprachtools.Translate("linear");
									break;
								case 1:
									methodString = Sprachtools.Translate("degressiv");
									break;
								case 2:
									methodString = Sprachtools.Translate("nach Leist.");
									break;
								case 3:
									methodString = "";
									break;
								case 4:
									methodString = Sprachtools.Translate("GWG sofort");
									break;
								case 5:
									methodString = Sprachtools.Translate("GWG-Pool");
									break;
							}
							row[methode] = methodString;

							anlageTabelle.Rows.Add(row);
						}
					}
				}
			}

			// Parameterliste füllen
			var parameter = new ArrayList
            {
                new FormParam("Periode", (bis.Month == 0 ? "" : Sprachtools.Translate("bis") + " " + bis.Month.ToString("00") + ".") + bis.Year),
                new FormParam("Mandant", Mandant.Current.Firma1),
                new FormParam("iso_sprache", User.Current.Sprache.IsoCode.Code)
            };

			// PreviewForm anlegen
			var preview = new PreviewForm
			{
				DataSet = anlageDaten,
				DatenbankAnmeldung = true,
				KomplettesDataSet = true
			};
			// Uses the same mask and submask as the other two register methods, so the column
			// names of all three tables feed the same form.
			preview.Laden(ModulNummer.Rechnungswesen, Maske.AnlagenSpiegelRechnungswesen, SubMaske.formNormal, 0, null, -1, 0, false, true, parameter);

			// PreviewForm zurückgeben
			return preview;
		}

		/// <summary>
		/// Builds a register as of a single period. For each asset it computes cumulative
		/// depreciation up to (jahr, monat), the book value at that period, and the additions,
		/// disposals, write-ups and depreciation of that one period. There is no date or disposal
		/// filter, so every asset the query returns gets a row. A monat of 0 selects yearly periods
		/// and leaves out the month part of the period text.
		/// </summary>
		public static PreviewForm Anlagespiegel(int jahr, int monat, string query)
		{
			// Data Object anlegen
			var anlageDaten = new DataSet("Anlagespiegel");

			// DataTable anlegen
			var anlageTabelle = new DataTable("Anlagespiegel");
			var invNrColumn = anlageTabelle.Columns.Add("Inventarnummer", typeof(string));
			var bezeichnung = anlageTabelle.Columns.Add("Bezeichnung", typeof(string));
			var datumColumn = anlageTabelle.Columns.Add("Anschaffungsdatum", typeof(DateTime));
			var ahkColumn = anlageTabelle.Columns.Add("Anschaffungskosten", typeof(decimal));
			var nutzDauerColumn = anlageTabelle.Columns.Add("Laufzeit", typeof(int));
			var afaSatzColumn = anlageTabelle.Columns.Add("AfaSatz", typeof(decimal));
			var methode = anlageTabelle.Columns.Add("AfaArt", typeof(string));
			var zugangColumn = anlageTabelle.Columns.Add("Zugänge", typeof(decimal));
			var abgangColumn = anlageTabelle.Columns.Add("Abgänge", typeof(decimal));
			var zuschreibungenColumn = anlageTabelle.Columns.Add("Zuschreibungen", typeof(decimal));
			var abschreibungenColumn = anlageTabelle.Columns.Add("Abschreibungen", typeof(decimal));
			var rbwVorperiodeColumn = anlageTabelle.Columns.Add("RestbuchwertVorperiode", typeof(decimal));
			var rbwColumn = anlageTabelle.Columns.Add("Restbuchwert", typeof(decimal));
			var abschrPeriodeColumn = anlageTabelle.Columns.Add("AbschreibungenPeriode", typeof(decimal));
			var AnlageKontoColumn = anlageTabelle.Columns.Add("Anlagekonto", typeof(int));
			var KategorieColumn = anlageTabelle.Columns.Add("Kategorie", typeof(string));
			var UnterkategorieColumn = anlageTabelle.Columns.Add("Unterkategorie", typeof(string));
			anlageDaten.Tables.Add(anlageTabelle);

			// The same rewrite as in the date-range overload, except that the search looks for
			// lowercase " from ". Because IndexOf is case-sensitive here, a query containing only
			// " FROM " in upper case is not matched.
			query = string.Concat(
				"SELECT anlagegutID, sk.Nummer ", query.Substring(query.IndexOf(" from ")),
				" ORDER BY sk.Nummer ASC, dateKaufdatum ASC");

			// Daten füllen
			using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(query))
			{
				while (dr.Read())
				{
					// Anlagegut anlegen
					var anlageGut = new Anlagengut(dr.GetInt32("anlagegutID"));

					// AbschreibungsPlan anlegen
					var absplanListe = new AbschreibungsplanListe(anlageGut, monat == 0 ? PeriodenTyp.Jährlich : PeriodenTyp.Monatlich);

					// werte kalkulieren
					decimal zugang = 0;
					decimal zuschreibungen = 0;
					decimal abgang = 0;
					decimal abschreibungen = 0;
					decimal rbw = 0;
					decimal rbwVorPeriode = 0;
					decimal abschreibungenPeriode = 0;

					// A single pass over the plan that stops at the target period. For example,
					// with jahr 2021 and monat 6 on a monthly plan, depreciation from the first
					// period through 06/2021 is summed, rbw is the book value of 06/2021, and
					// rbwVorPeriode is that of 05/2021.
					foreach (var absplan in absplanListe.AbschreibungsPerioden)
					{
						if (absplan.Jahr < jahr || (absplan.Jahr == jahr && absplan.Monat <= monat))
						{
							abschreibungen += absplan.Abschreibungsbetrag;
						}
						rbw = absplan.Buchwert;
						if (absplan.Jahr == jahr && absplan.Monat == monat)
						{
							// Only the movements of the exact target period are reported. If the
							// plan has no such period, they stay 0, and rbw ends as the book value
							// of the plan's last period.
							zugang = absplan.Zugänge;
							abgang = absplan.Abgänge;
							abschreibungenPeriode = absplan.Abschreibungsbetrag;
							zuschreibungen = absplan.Zuschreibungen;
                            break;
						}
						else
							rbwVorPeriode = absplan.Buchwert;
					}

					var row = anlageTabelle.NewRow();
					row[invNrColumn] = anlageGut.InventarNr;
					row[bezeichnung] = anlageGut.Bezeichnung;
					row[datumColumn] = anlageGut.BeginnAbschreibung;
					// Unlike the date-range methods, this shows the asset's own acquisition cost
					// rather than a value taken from a period.
					row[ahkColumn] = anlageGut.Anschaffungskosten;
					row[nutzDauerColumn] = anlageGut.Nutzungsdauer;
					row[afaSatzColumn] = anlageGut.GetAfaSatz(jahr);
					row[zugangColumn] = zugang;
					row[abgangColumn] = abgang;
					row[zuschreibungenColumn] = zuschreibungen;
					row[abschreibungenColumn] = abschreibungen;
					row[abschrPeriodeColumn] = abschreibungenPeriode;
					row[rbwColumn] = rbw;
					row[rbwVorperiodeColumn] = rbwVorPeriode;
					row[AnlageKontoColumn] = dr.GetNullsafeInt("Nummer", 0);
					row[KategorieColumn] = anlageGut.Kategorie.GetParent().KategorieName;
					row[UnterkategorieColumn] = anlageGut.Kategorie.KategorieName;

					string methodString = "";
					switch (anlageGut.GetAbschreibungsMethode(jahr).ID)
					{
						case 0:
							methodString = Sprachtools.Translate("linear");
							break;
						case 1:
							methodString = Sprachtools.Translate("degressiv");
							break;
						case 2:
							methodString = Sprachtools.Translate("nach Leist.");
							break;
						case 3:
							methodString = "";
							break;
						case 4:
							methodString = Sprachtools.Translate("GWG sofort");
							break;
						case 5:
							methodString = Sprachtools.Translate("GWG-Pool");
							break;
					}
					row[methode] = methodString;

					anlageTabelle.Rows.Add(row);
				}
			}

			// Parameterliste füllen
			var parameter = new ArrayList
            {
                new FormParam("Periode", (monat == 0 ? "" : "bis " + monat.ToString("00") + ".") + jahr),
                new FormParam("Mandant", Mandant.Current.Firma1),
                new FormParam("iso_sprache", User.Current.Sprache.IsoCode.Code)
            };

			// PreviewForm anlegen
			var preview = new PreviewForm
			{
				DataSet = anlageDaten,
				DatenbankAnmeldung = true,
				KomplettesDataSet = true
			};
			// The table has no Vollabgang column, although it is loaded into the same form as the
			// other register methods.
			preview.Laden(ModulNummer.Rechnungswesen, Maske.AnlagenSpiegelRechnungswesen, SubMaske.formNormal, 0, null, -1, 0, false, true, parameter);

			// PreviewForm zurückgeben
			return preview;
		}

		/// <summary>
		/// Builds a register for the range von to bis at month precision. It computes the opening
		/// book value before von, the depreciation within the range (including unplanned and
		/// special depreciation), additions and disposals within the range, and cumulative values
		/// up to bis. alleAnlagegüterAnzeigen lists every asset whose depreciation began by bis's
		/// month, instead of only the assets the visibility test selects.
		/// </summary>
		public static PreviewForm AnlageJahresSpiegel(DateTime von, DateTime bis, string query, bool alleAnlagegüterAnzeigen)
		{
			// Month-normalized bounds for the date comparisons below. For example, von =
			// 15.03.2021 and bis = 10.06.2021 compare as 01.03.2021 and 01.06.2021.
			DateTime vonDat = NormMonat(von);
			DateTime bisDat = NormMonat(bis);

			// Data Object anlegen
			var anlageDaten = new DataSet("Anlagespiegel");

			// DataTable anlegen
			var anlageTabelle = new DataTable("Anlagespiegel");
			var invNrColumn = anlageTabelle.Columns.Add("Inventarnummer", typeof(string));
			var bezeichnung = anlageTabelle.Columns.Add("Bezeichnung", typeof(string));
			var datumColumn = anlageTabelle.Columns.Add("Anschaffungsdatum", typeof(DateTime));
			var ahkColumn = anlageTabelle.Columns.Add("Anschaffungskosten", typeof(decimal));
			var nutzDauerColumn = anlageTabelle.Columns.Add("Laufzeit", typeof(int));
			var afaSatzColumn = anlageTabelle.Columns.Add("AfaSatz", typeof(decimal));
			var methose = anlageTabelle.Columns.Add("AfaArt", typeof(string));
			var zugangColumn = anlageTabelle.Columns.Add("Zugänge", typeof(decimal));
			var abgangColumn = anlageTabelle.Columns.Add("Abgänge", typeof(decimal));
			var vollabgangColumn = anlageTabelle.Columns.Add("Vollabgang", typeof(bool));
			var zuschreibungenColumn = anlageTabelle.Columns.Add("Zuschreibungen", typeof(decimal));
			var abschreibungenColumn = anlageTabelle.Columns.Add("Abschreibungen", typeof(decimal));
			var rbwVorperiodeColumn = anlageTabelle.Columns.Add("RestbuchwertVorperiode", typeof(decimal));
			var rbwColumn = anlageTabelle.Columns.Add("Restbuchwert", typeof(decimal));
			var abschrPeriodeColumn = anlageTabelle.Columns.Add("AbschreibungenPeriode", typeof(decimal));
			var AnlageKontoColumn = anlageTabelle.Columns.Add("Anlagekonto", typeof(int));
			var KategorieColumn = anlageTabelle.Columns.Add("Kategorie", typeof(string));
			var UnterkategorieColumn = anlageTabelle.Columns.Add("Unterkategorie", typeof(string));
			anlageDaten.Tables.Add(anlageTabelle);


			// As in the date-range overload, the caller's query from " FROM " on selects the
			// assets; without a query every asset is read. Rows are ordered by asset account and
			// then purchase date so they group by account. The LEFT JOINs keep assets without a
			// category or account, and their account number reads as 0.
			query = string.Concat(
				"SELECT a.anlagegutID, sk.Nummer ",
				string.IsNullOrEmpty(query)
					? "FROM anlagegut a " +
					  "LEFT JOIN anlagenkategorien k ON a.KategorieID = k.KategorieID " +
					  "LEFT JOIN sachkonto sk ON k.AnlageKontoID = sk.SachkontoID "
					: query.Substring(query.IndexOf(" FROM ")) + " ",
				"ORDER BY sk.Nummer ASC, dateKaufdatum ASC"
			);

			// Daten füllen
			using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(query))
			{
				while (dr.Read())
				{
					// Per-asset accumulators, reset for each reader row.
					decimal zugang = 0;
					decimal zuschreibungen = 0;
					decimal abgang = 0;
					decimal abschreibungen = 0;
					decimal rbw = 0;
					decimal rbwVorPeriode = 0;
					decimal abschreibungenPeriode = 0;
					decimal anschaffungskosten = 0;
					bool vollabgang = false;

					// Anlagegut anlegen
					var anlageGut = new Anlagengut(dr.GetInt32("anlagegutID"));

					// AbschreibungsPlan anlegen
					var absplanListe = new AbschreibungsplanListe(anlageGut, bis.Month == 0 ? PeriodenTyp.Jährlich : PeriodenTyp.Monatlich);
					// The last sale or scrapping entry in list order sets the disposal date, which
					// is later compared with bis.
					foreach (var absplan in anlageGut.AbZuschreibungen)
					{
						// Datum aktualisieren falls der Gegenstand verkauft oder verschrottet wurde
						if (absplan.AbZuschrArt == AbZuschreibungsArt.Verkauf || absplan.AbZuschrArt == AbZuschreibungsArt.Verschrottung)
						{
							anlageGut.VollabgangDatum = absplan.dateAbZuschr;
						}
					}

					// The first pass finds the opening book value and the depreciation within the
					// range.
					foreach (var absplan in absplanListe.AbschreibungsPerioden)
					{
						////// jetzt Restbuchwert
						if (von.Month == 1 && absplan.Jahr == von.Year - 1 && absplan.Monat == 12)
						{
							// When von falls in January, the opening value is the book value of
							// December of the previous year; for example, von 01/2021 takes
							// 12/2020.
							rbwVorPeriode = absplan.Buchwert;
						}
						else if (von.Month > 1 && absplan.Jahr == von.Year && absplan.Monat == von.Month - 1)
						{
							// Otherwise it is the month before von; for example, von 03/2021 takes
							// 02/2021.
							rbwVorPeriode = absplan.Buchwert;
						}
						else if (von.Year > anlageGut.EndeAbschreibung.Year && anlageGut.Restwert > decimal.Zero)
						{
							// If depreciation ended in a year before von's year and a residual
							// value remains, the opening value is the book value of the plan's
							// last period. GetLength(0) is the array length, so the index points
							// at the last element. The third pass below overwrites this whenever
							// it visits a period before von's month.
							rbwVorPeriode = absplanListe.AbschreibungsPerioden[absplanListe.AbschreibungsPerioden.GetLength(0) - 1].Buchwert;
						}

						// Abschreibungen innerhalb dieser Liste kalkulieren
						if (von.Year == bis.Year && von.Month == bis.Month && absplan.Jahr == von.Year && absplan.Monat == von.Month)
						{
							// When von and bis lie in the same month, only that month's
							// depreciation total counts.
							abschreibungenPeriode = absplan.Abschreibungsbetrag + absplan.AußerplanmäßgigeAbschreibungen + absplan.Sonderabschreibungen;
						}
						else if (absplan.Jahr >= von.Year && absplan.Jahr <= bis.Year)
						{
							if (absplan.Jahr == bis.Year)
							{
								if (absplan.Monat <= bis.Month)
								{
									// The bis-year test comes before the von-year test. For
									// example, with von 03/2020 and bis 06/2022, the pass sums
									// 03–12/2020, all of 2021 and 01–06/2022.
									abschreibungenPeriode += absplan.Abschreibungsbetrag + absplan.AußerplanmäßgigeAbschreibungen + absplan.Sonderabschreibungen;
								}
							}
							else if (absplan.Jahr == von.Year)
							{
								if (absplan.Monat >= von.Month)
								{
									abschreibungenPeriode += absplan.Abschreibungsbetrag + absplan.AußerplanmäßgigeAbschreibungen + absplan.Sonderabschreibungen;
								}
							}
							else
							{
								abschreibungenPeriode += absplan.Abschreibungsbetrag + absplan.AußerplanmäßgigeAbschreibungen + absplan.Sonderabschreibungen;
							}
						}
					}

					// The second pass finds additions, disposals and acquisition cost. The range
					// bounds are applied to both ends, and a full disposal is handled as in the
					// date-range overload.
					foreach (AbschreibungsPeriode absplan in absplanListe.AbschreibungsPerioden)
					{
						// Zugang und Abgang innerhalb dieser Liste kalkulieren
						if (von.Year == bis.Year && von.Month == bis.Month && absplan.Jahr == von.Year && absplan.Monat == von.Month)
						{
							// Gegenstand wurde verschrottet - Wert und Zugang auf ANK und Abgang auf 0 setzen
							if (absplan.Verschrottung > decimal.Zero || absplan.Verkauf > decimal.Zero)
							{
								// A scrapping or sale amount within the range makes the disposal
								// the full acquisition cost, moves the disposal date to that
								// period's month, and ends the pass.
								abgang = anlageGut.Anschaffungskosten;
								vollabgang = true;
								anlageGut.VollabgangDatum = new DateTime(absplan.Jahr, absplan.Monat, 1);
								break;
							}

							abgang += absplan.Abgänge;
							zugang += absplan.Zugänge;
							anschaffungskosten = absplan.Anschaffungskosten;
						}
						else if (absplan.Jahr >= von.Year && absplan.Jahr <= bis.Year)
						{
							// Handles the last year of a range that spans several years, counting
							// months up to bis.Month.
							if (absplan.Jahr == bis.Year && bis.Year != von.Year)
							{
								if (absplan.Monat <= bis.Month)
								{
									// Gegenstand wurde verschrottet - Wert und Zugang auf ANK und Abgang auf 0 setzen
									if (absplan.Verschrottung > decimal.Zero || absplan.Verkauf > decimal.Zero)
									{
										abgang = anlageGut.Anschaffungskosten;
										vollabgang = true;
										anlageGut.VollabgangDatum = new DateTime(absplan.Jahr, absplan.Monat, 1);
										break;
									}

									abgang += absplan.Abgänge;
									zugang += absplan.Zugänge;
									anschaffungskosten = absplan.Anschaffungskosten;
								}
							}
							else if (absplan.Jahr == von.Year && von.Year != bis.Year)
							{
								// Handles the first year of a range that spans several years,
								// counting months from von.Month.
								if (absplan.Monat >= von.Month)
								{
									// Gegenstand wurde verschrottet - Wert und Zugang auf ANK und Abgang auf 0 setzen
									if (absplan.Verschrottung > decimal.Zero || absplan.Verkauf > decimal.Zero)
									{
										abgang = anlageGut.Anschaffungskosten;
										vollabgang = true;
										anlageGut.VollabgangDatum = new DateTime(absplan.Jahr, absplan.Monat, 1);
										break;
									}

									abgang += absplan.Abgänge;
									zugang += absplan.Zugänge;
									anschaffungskosten = absplan.Anschaffungskosten;
								}
							}
							else if (absplan.Jahr == von.Year && von.Year == bis.Year && absplan.Monat >= von.Month && absplan.Monat <= bis.Month)
							{
								// Gegenstand wurde verschrottet - Wert und Zugang auf ANK und Abgang auf 0 setzen
								if (absplan.Verschrottung > decimal.Zero || absplan.Verkauf > decimal.Zero)
								{
									// Handles a range within one year, counting only months from
									// von.Month to bis.Month.
									abgang = anlageGut.Anschaffungskosten;
									vollabgang = true;
									anlageGut.VollabgangDatum = new DateTime(absplan.Jahr, absplan.Monat, 1);
									break;
								}

								abgang += absplan.Abgänge;
								zugang += absplan.Zugänge;
								anschaffungskosten = absplan.Anschaffungskosten;
							}
						}
						else if (absplan.Jahr < von.Year && absplan.Jahr < bis.Year)
						{
							// Periods in years before the range only carry the acquisition cost
							// forward, so an asset with no activity in the range still has a cost
							// in its row.
							anschaffungskosten = absplan.Anschaffungskosten;
						}
					}

					// Kumulierte Abschreibungen seit Anlagebeschaffung
					foreach (var absplan in absplanListe.AbschreibungsPerioden)
					{
						// Periods are compared at the first of their month against bis normalized
						// the same way, so the whole bis month is included. The previous-period
						// book value is that of the last period before von's month.
						if (new DateTime(absplan.Jahr, absplan.Monat, 1) <= bisDat)
							abschreibungen += absplan.Abschreibungsbetrag;

						// rbw ends as the book value of the bis month, or of the last period if
						// the plan ends earlier.
						rbw = absplan.Buchwert;
						if (absplan.Jahr == bis.Year && absplan.Monat == bis.Month)
						{
							// Write-ups are reported for the bis month only.
							zuschreibungen = absplan.Zuschreibungen;
							break;
						}
						else if (new DateTime(absplan.Jahr, absplan.Monat, 1) < vonDat)
							rbwVorPeriode = absplan.Buchwert;
					}

					// Anschaffungskosten addieren falls das Anschaffungsjahr im List-Zeitraum liegt
					if (NormMonat(anlageGut.BeginnAbschreibung) >= vonDat && NormMonat(anlageGut.BeginnAbschreibung) <= bisDat)
						zugang += anlageGut.Anschaffungskosten;

					// Start and end of depreciation at month precision, used by the visibility
					// tests below.
					DateTime absSerBeginn = NormMonat(anlageGut.BeginnAbschreibung);
					DateTime absSerEnde = NormMonat(anlageGut.EndeAbschreibung);

					// Without a disposal date the value is DateTime.MaxValue, so both disposal
					// comparisons below fail.
					DateTime vollAbgang = anlageGut.VollabgangDatum != null ? NormMonat(anlageGut.VollabgangDatum.Datum) : DateTime.MaxValue;
					if (vollAbgang <= bisDat)
					{
						rbw = 0;
						vollabgang = true;
					}

					// An asset qualifies when any of these holds: it had additions or disposals,
					// depreciation started in a year of the range, its depreciation spans the
					// range years, it still had book value by bis, it was disposed of within the
					// range, or all assets were requested.
					if (abgang > decimal.Zero || zugang > decimal.Zero || alleAnlagegüterAnzeigen ||
						(anlageGut.BeginnAbschreibung.Date.Year >= von.Year && anlageGut.BeginnAbschreibung.Date.Year <= bis.Year) ||
						(anlageGut.BeginnAbschreibung.Date.Year <= von.Year && anlageGut.EndeAbschreibung.Year >= bis.Year) ||
						(absSerBeginn <= bisDat && rbw > decimal.Zero) ||
						(vollAbgang >= vonDat && vollAbgang <= bisDat))
					{
						// With alleAnlagegüterAnzeigen the test above always passes, so this check
						// restricts the list to assets whose depreciation began by bis's month.
						// Without the flag, every qualifying asset is shown.
						bool zeileAnzeigen = false;
						if (alleAnlagegüterAnzeigen)
						{
							if (absSerBeginn <= bisDat)
								zeileAnzeigen = true;
						}
						else
						{
							zeileAnzeigen = true;
						}

						if (zeileAnzeigen)
						{
							var row = anlageTabelle.NewRow();
							row[invNrColumn] = anlageGut.InventarNr;
							row[bezeichnung] = anlageGut.Bezeichnung;
							row[datumColumn] = anlageGut.BeginnAbschreibung;
							// The acquisition cost comes from the period passes, not directly from
							// the asset.
							row[ahkColumn] = anschaffungskosten;
							row[nutzDauerColumn] = anlageGut.Nutzungsdauer;
							row[afaSatzColumn] = anlageGut.GetAfaSatz(bis.Year);
							row[zugangColumn] = zugang;
							row[abgangColumn] = abgang;
							row[vollabgangColumn] = vollabgang;
							row[zuschreibungenColumn] = zuschreibungen;
							row[abschreibungenColumn] = abschreibungen;
							row[abschrPeriodeColumn] = abschreibungenPeriode;
							row[rbwColumn] = rbw;
							row[rbwVorperiodeColumn] = rbwVorPeriode;
							row[AnlageKontoColumn] = dr.GetNullsafeInt("Nummer", 0);
							row[KategorieColumn] = anlageGut.Kategorie.GetParent().KategorieName;
							row[UnterkategorieColumn] = anlageGut.Kategorie.KategorieName;

							string methodString = "";
							// Uses the same ID-to-label mapping as the other register methods,
							// evaluated for bis's year.
							switch (anlageGut.GetAbschreibungsMethode(bis.Year).ID)
							{
								case 0:
									methodString = Sprachtools.Translate("linear");
									break;
								case 1:
									methodString = Sprachtools.Translate("degressiv");
									break;
								case 2:
									methodString = Sprachtools.Translate("nach Leist.");
									break;
								case 3:
									methodString = "";
									break;
								case 4:
									methodString = Sprachtools.Translate("GWG sofort");
									break;
								case 5:
									methodString = Sprachtools.Translate("GWG-Pool");
									break;
							}
							row[methose] = methodString;
							anlageTabelle.Rows.Add(row);
						}
					}
				}
			}

			// Parameterliste füllen
			var parameter = new ArrayList
            {
                new FormParam("Periode", Sprachtools.Translate("von") + " " + von.Date.ToShortDateString() + " " + Sprachtools.Translate("bis") + " " + bis.Date.ToShortDateString()),
                new FormParam("Mandant", Mandant.Current.Firma1),
                new FormParam("iso_sprache", User.Current.Sprache.IsoCode.Code)
            };

			// PreviewForm anlegen
			var preview = new PreviewForm
			{
				DataSet = anlageDaten,
				DatenbankAnmeldung = true,
				KomplettesDataSet = true
			};
			// Uses the same form as the other register methods; the period text shows von and bis
			// as short dates.
			preview.Laden(ModulNummer.Rechnungswesen, Maske.AnlagenSpiegelRechnungswesen, SubMaske.formNormal, 0, null, -1, 0, false, true, parameter);

			// PreviewForm zurückgeben
			return preview;
		}

	    /// <summary>
	    /// Sets the date of a given DateTime to the 1st of the month.
	    /// Time is set to 00:00:00:000.
	    /// </summary>
        /// <param name="DT">DateTime which should be formatted</param>
        /// <returns>DateTime object set to 1st of the months given in DT</returns>
		public static DateTime NormMonat(DateTime DT)
		{
			// Builds a new value from year and month alone. For example, 17.08.2021 14:30 becomes
			// 01.08.2021 00:00, and its Kind is Unspecified whatever the input's Kind was.
			return new DateTime(DT.Year, DT.Month, 1);
		}
	}
}
